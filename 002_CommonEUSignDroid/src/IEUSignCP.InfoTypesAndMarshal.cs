/*
 * Moves data between managed values and unmanaged memory laid out as native structures. The info
 * structs decode a native block by reading its fields in order. Each static Read helper returns
 * the pointer advanced past the field it read, so the calls chain. A failed read resets the struct
 * to empty values. An EUMarshal instance owns one unmanaged buffer. The buffer is either filled
 * from a managed value as input, or it is a zeroed pointer slot, with an optional length slot,
 * that a native call fills; the Get methods then read that result and by default call FreeData.
 */
using System;
using System.Runtime.InteropServices;
using Xamarin.Forms;
using Common.EUSignStandard;

namespace Common.EUSignDroid
{
    public partial class IEUSignCP
    {
		/// <summary>
		/// Managed copy of a native certificate-request info block, filled by the constructor below
		/// from a pointer.
		/// </summary>
		public struct EU_CR_INFO
		{
			public Boolean filled;
			public int version;
			public Boolean simple;

			public string subject;
			public string subjCN;
			public string subjOrg;
			public string subjOrgUnit;
			public string subjTitle;
			public string subjState;
			public string subjLocality;
			public string subjFullName;
			public string subjAddress;
			public string subjPhone;
			public string subjEMail;
			public string subjDNS;
			public string subjEDRPOUCode;
			public string subjDRFOCode;
			public string subjNBUCode;
			public string subjSPFMCode;
			public string subjOCode;
			public string subjOUCode;
			public string subjUserCode;

			public Boolean certTimesExists;
			public SYSTEMTIME certBeginTime;
			public SYSTEMTIME certEndTime;

			public Boolean privKeyTimesExists;
			public SYSTEMTIME privKeyBeginTime;
			public SYSTEMTIME privKeyEndTime;

			public int publicKeyType;
			public int publicKeyBits;
			public string publicKey;
			public string RSAModul;
			public string RSAExponent;
			public string publicKeyID;
			
			public string extKeyUsages;
			public string crlDistribPoint1;
			public string crlDistribPoint2;

			public Boolean subjTypeExists;
			public int subjType;
			public int subjSubType;

			public Boolean selfSigned;

			public string signIssuer;
			public string signSerial;

			public string subjUNZR;
			public string subjCountry;

			public byte[] certRequestInfo;

			/// <summary>
			/// Reads every field in native order from intCRInfo, and each Read call returns the
			/// address of the next field. Reordering, adding or removing a read shifts every later
			/// field. certRequestInfo is kept as passed, not read from native memory. If any read
			/// throws, the catch sets all fields to empty strings, zeros, default SYSTEMTIMEs and
			/// an empty array. Callers then see filled as false instead of an exception.
			/// </summary>
			public EU_CR_INFO(IntPtr intCRInfo, byte[] certRequestInfo)
			{
				try
				{
					IntPtr intPtr = intCRInfo;

					intPtr = EUMarshal.ReadBOOL(intPtr, out filled);
					intPtr = EUMarshal.ReadDWORD(intPtr, out version);
					intPtr = EUMarshal.ReadBOOL(intPtr, out simple);

					intPtr = EUMarshal.ReadString(intPtr, out subject);
					intPtr = EUMarshal.ReadString(intPtr, out subjCN);
					intPtr = EUMarshal.ReadString(intPtr, out subjOrg);
					intPtr = EUMarshal.ReadString(intPtr, out subjOrgUnit);
					intPtr = EUMarshal.ReadString(intPtr, out subjTitle);
					intPtr = EUMarshal.ReadString(intPtr, out subjState);
					intPtr = EUMarshal.ReadString(intPtr, out subjLocality);
					intPtr = EUMarshal.ReadString(intPtr, out subjFullName);
					intPtr = EUMarshal.ReadString(intPtr, out subjAddress);
					intPtr = EUMarshal.ReadString(intPtr, out subjPhone);
					intPtr = EUMarshal.ReadString(intPtr, out subjEMail);
					intPtr = EUMarshal.ReadString(intPtr, out subjDNS);
					intPtr = EUMarshal.ReadString(intPtr, out subjEDRPOUCode);
					intPtr = EUMarshal.ReadString(intPtr, out subjDRFOCode);
					intPtr = EUMarshal.ReadString(intPtr, out subjNBUCode);
					intPtr = EUMarshal.ReadString(intPtr, out subjSPFMCode);
					intPtr = EUMarshal.ReadString(intPtr, out subjOCode);
					intPtr = EUMarshal.ReadString(intPtr, out subjOUCode);
					intPtr = EUMarshal.ReadString(intPtr, out subjUserCode);

					intPtr = EUMarshal.ReadBOOL(intPtr, out certTimesExists);
					intPtr = EUMarshal.ReadSYSTEMTIME(intPtr, out certBeginTime);
					intPtr = EUMarshal.ReadSYSTEMTIME(intPtr, out certEndTime);

					intPtr = EUMarshal.ReadBOOL(intPtr, out privKeyTimesExists);
					intPtr = EUMarshal.ReadSYSTEMTIME(intPtr, out privKeyBeginTime);
					intPtr = EUMarshal.ReadSYSTEMTIME(intPtr, out privKeyEndTime);

					intPtr = EUMarshal.ReadDWORD(intPtr, out publicKeyType);
					intPtr = EUMarshal.ReadDWORD(intPtr, out publicKeyBits);
					intPtr = EUMarshal.ReadString(intPtr, out publicKey);
					intPtr = EUMarshal.ReadString(intPtr, out RSAModul);
					intPtr = EUMarshal.ReadString(intPtr, out RSAExponent);
					intPtr = EUMarshal.ReadString(intPtr, out publicKeyID);
					
					intPtr = EUMarshal.ReadString(intPtr, out extKeyUsages);
					intPtr = EUMarshal.ReadString(intPtr, out crlDistribPoint1);
					intPtr = EUMarshal.ReadString(intPtr, out crlDistribPoint2);

					intPtr = EUMarshal.ReadBOOL(intPtr, out subjTypeExists);
					intPtr = EUMarshal.ReadINT(intPtr, out subjType);
					intPtr = EUMarshal.ReadINT(intPtr, out subjSubType);

					intPtr = EUMarshal.ReadBOOL(intPtr, out selfSigned);

					intPtr = EUMarshal.ReadString(intPtr, out signIssuer);
					intPtr = EUMarshal.ReadString(intPtr, out signSerial);

					// Trailing fields depend on the layout version: version 2 adds subjUNZR and
					// version 3 adds subjCountry. For version 1 both are set to empty without
					// reading. For version 2 only subjUNZR is read.
					if (version > 1)
					{
						intPtr = EUMarshal.ReadString(intPtr, out subjUNZR);
					}
					else
					{
						subjUNZR = "";
					}

					if (version > 2)
					{
						intPtr = EUMarshal.ReadString(intPtr, out subjCountry);
					}
					else
					{
						subjCountry = "";
					}

					this.certRequestInfo = certRequestInfo;
				}
				catch (Exception)
				{
					filled = false;
					version = 0;
					simple = false;

					subject = "";
					subjCN = "";
					subjOrg = "";
					subjOrgUnit = "";
					subjTitle = "";
					subjState = "";
					subjLocality = "";
					subjFullName = "";
					subjAddress = "";
					subjPhone = "";
					subjEMail = "";
					subjDNS = "";
					subjEDRPOUCode = "";
					subjDRFOCode = "";
					subjNBUCode = "";
					subjSPFMCode = "";
					subjOCode = "";
					subjOUCode = "";
					subjUserCode = "";

					certTimesExists = false;
					certBeginTime = new SYSTEMTIME();
					certEndTime = new SYSTEMTIME();

					privKeyTimesExists = false;
					privKeyBeginTime = new SYSTEMTIME();
					privKeyEndTime = new SYSTEMTIME();

					publicKeyType = 0;
					publicKeyBits = 0;
					publicKey = "";
					RSAModul = "";
					RSAExponent = "";
					publicKeyID = "";

					extKeyUsages = "";
					crlDistribPoint1 = "";
					crlDistribPoint2 = "";

					subjTypeExists = false;
					subjType = 0;
					subjSubType = 0;

					selfSigned = false;

					signIssuer = "";
					signSerial = "";

					subjUNZR = "";
					subjCountry = "";

					this.certRequestInfo = new byte[0];
				}
			}
		}

		/// <summary>
		/// Counters read from a native block: a DWORD version followed by four 64-bit values.
		/// </summary>
		public struct EU_SCC_STATISTIC
		{
			public int version;

			public ulong activeSessions;
			public ulong gatedSessions;
			public ulong unprotectedData;
			public ulong protectedData;

			public EU_SCC_STATISTIC(IntPtr intStatistic)
			{
				try
				{
					// The nested calls run innermost first. version is read at the start, and each
					// ReadDWORDLONG takes the pointer returned by the previous read; the last
					// returned pointer is discarded. On failure every field becomes zero.
					EUMarshal.ReadDWORDLONG(EUMarshal.ReadDWORDLONG(EUMarshal.ReadDWORDLONG(EUMarshal.ReadDWORDLONG(EUMarshal.ReadDWORD(intStatistic, out version), out activeSessions), out gatedSessions), out unprotectedData), out protectedData);
				}
				catch (Exception)
				{
					version = 0;

					activeSessions = 0;
					gatedSessions = 0;
					unprotectedData = 0;
					protectedData = 0;
				}
			}

		}

		public struct EU_TIME_INFO
		{
			public int version;

			public bool timeAvail;
			public bool timeStamp;
			public SYSTEMTIME time;

			public EU_TIME_INFO(IntPtr intTimeInfo)
			{
				try
				{
					// Unlike the chained readers, each field is read at an offset computed from
					// intTimeInfo. timeAvail comes after one DWORD, timeStamp after one more BOOL,
					// and time after two BOOLs. With a 4-byte DWORD and a 4-byte BOOL that gives
					// offsets 0, 4, 8 and 12.
					EUMarshal.ReadDWORD(intTimeInfo, out version);
					EUMarshal.ReadBOOL((IntPtr)(intTimeInfo.ToInt64() + EUMarshal.DWORD_SIZE), out timeAvail);
					EUMarshal.ReadBOOL((IntPtr)(intTimeInfo.ToInt64() + EUMarshal.DWORD_SIZE + EUMarshal.BOOL_SIZE), out timeStamp);
					EUMarshal.ReadSYSTEMTIME((IntPtr)(intTimeInfo.ToInt64() + EUMarshal.DWORD_SIZE + EUMarshal.BOOL_SIZE * 2), out time);
				}
				catch (Exception)
				{
					version = 0;

					timeAvail = false;
					timeStamp = false;
					time = new SYSTEMTIME();
				}
			}
		}


		public struct EU_PRIVATE_KEY_INFO
		{
			public int keyType;
			public int keyUsage;
			public string[] keyIDs;

			public Boolean isTrustedKeyIDs;

			public EU_PRIVATE_KEY_INFO(int keyType, int keyUsage, string[] keyIDs)
			{
				this.keyType = keyType;
				this.keyUsage = keyUsage;
				this.keyIDs = keyIDs;

				// True only when exactly one key ID was given; zero or several IDs give false. A
				// null keyIDs throws here.
				isTrustedKeyIDs = (keyIDs.Length == 1);
			}
		}

		/// <summary>
		/// Exception carrying a numeric error code; constructors that take no code leave errorCode
		/// at 0.
		/// </summary>
		public class EUSignCPException : Exception
		{
			int _errorCode;

			public EUSignCPException()
			{
			}

			public EUSignCPException(string message)
				: base(message)
			{
			}

			public EUSignCPException(string message, Exception inner)
				: base(message, inner)
			{
			}

			public EUSignCPException(int errorCode)
			{
				this._errorCode = errorCode;
			}

			public EUSignCPException(int errorCode, string message)
				: base(message)
			{
				this._errorCode = errorCode;
			}

			public int errorCode
			{
				get
				{
					return this._errorCode;
				}
			}
		}

		public partial class EUMarshal
		{
			/// <summary>
			/// True when _intDataPtr is a pointer-sized slot that native code fills with the
			/// address of its own output. The string getters then dereference it once before
			/// reading.
			/// </summary>
			bool _isLibraryDataPtr;
			/// <summary>
			/// Holds the value passed to the output-slot constructor; every other constructor sets
			/// it to zero.
			/// </summary>
			IntPtr _context;
			/// <summary>
			/// Byte size for most constructors. It is the element count for the Boolean[]
			/// constructor and the character count, without terminator, for the string constructor.
			/// </summary>
			int _dataLength;
			IntPtr _intDataPtr;
			/// <summary>
			/// Slot for a DWORD byte count that native code writes alongside binary or Unicode
			/// output; zero unless isBinaryDataPtr was true.
			/// </summary>
			IntPtr _intBinaryDataLengthPtr;

			/// <summary>
			/// Byte sizes of native structures, used when allocating buffers for them.
			/// </summary>
			public const int EU_KEY_MEDIA_SIZE = 81;

			public const int EU_CERT_OWNER_INFO_SIZE = 140;
			public const int EU_SIGN_INFO_SIZE = 164;
			public const int EU_SENDER_INFO_SIZE = 164;

			public const int EU_CRL_INFO_SIZE = 60;
			public const int EU_CERT_INFO_SIZE = 368;
			public const int EU_CRL_DETAILED_INFO_SIZE = 84;

			public const int EU_ERROR_MAX_DESC = (255 * 4 + 1);

			public const int EU_USER_INFO_SIZE = 1558;


			/// <summary>
			/// Every Read helper reads one field at intPtr and returns intPtr advanced by that
			/// field's native size, so a sequence of calls walks a packed structure.
			/// </summary>
			public static IntPtr ReadINT(IntPtr intPtr, out int nValue)
			{
				nValue = Marshal.ReadInt32(intPtr);
				return (IntPtr)(intPtr.ToInt64() + EUMarshal.INT_SIZE);
			}

			/// <summary>
			/// The BOOL is read as a 32-bit integer and any nonzero value counts as true; the
			/// pointer advances by BOOL_SIZE.
			/// </summary>
			public static IntPtr ReadBOOL(IntPtr intPtr, out Boolean bValue)
			{
				bValue = Marshal.ReadInt32(intPtr) != 0;
				return (IntPtr)(intPtr.ToInt64() + EUMarshal.BOOL_SIZE);
			}

			/// <summary>
			/// The DWORD width follows the platform constant. When it differs from INT_SIZE, a
			/// 64-bit value is read and cast to int, which keeps only the low 32 bits.
			/// </summary>
			public static IntPtr ReadDWORD(IntPtr intPtr, out int dwValue)
			{
				if (EUMarshal.DWORD_SIZE == EUMarshal.INT_SIZE)
				{
					dwValue = Marshal.ReadInt32(intPtr);
				}
				else
				{
					dwValue = (int)Marshal.ReadInt64(intPtr);
				}

				return (IntPtr)(intPtr.ToInt64() + EUMarshal.DWORD_SIZE);
			}

			/// <summary>
			/// Writes the int at the DWORD width and returns the next field's address. On the
			/// 64-bit branch the value is sign-extended, so -1 becomes 64 one bits.
			/// </summary>
			public static IntPtr WriteDWORD(IntPtr intPtr, int dwValue)
			{
				if (EUMarshal.DWORD_SIZE == EUMarshal.INT_SIZE)
				{
					Marshal.WriteInt32(intPtr, dwValue);
				}
				else
				{
					Marshal.WriteInt64(intPtr, (long)dwValue);
				}

				return (IntPtr)(intPtr.ToInt64() + EUMarshal.DWORD_SIZE);
			}

			/// <summary>
			/// Writes at a byte offset from intPtr and returns nothing; the length table writes
			/// slot i at offset i * DWORD_SIZE.
			/// </summary>
			public static void WriteDWORD(IntPtr intPtr, int intPtrOfs, int dwValue)
			{
				if (EUMarshal.DWORD_SIZE == EUMarshal.INT_SIZE)
				{
					Marshal.WriteInt32(intPtr, intPtrOfs, dwValue);
				}
				else
				{
					Marshal.WriteInt64(intPtr, intPtrOfs, (long)dwValue);
				}
			}

			public static IntPtr ReadDWORDLONG(IntPtr intPtr, out ulong ulValue)
			{
				// The signed 64-bit read is reinterpreted as unsigned, so values above
				// long.MaxValue keep their bit pattern.
				ulValue = (ulong)Marshal.ReadInt64(intPtr);
				return (IntPtr)(intPtr.ToInt64() + EUMarshal.DWORDLONG_SIZE);
			}

			/// <summary>
			/// The field holds a pointer to an ANSI string stored elsewhere, so the pointer
			/// advances by PTR_SIZE whatever the string's length.
			/// </summary>
			public static IntPtr ReadString(IntPtr intPtr, out string szValue)
			{
				szValue = IEUSignCP.PtrToStringAnsi(Marshal.ReadIntPtr(intPtr));

				return (IntPtr)(intPtr.ToInt64() + EUMarshal.PTR_SIZE);
			}

			/// <summary>
			/// SYSTEMTIME is stored inline, so the step is its marshalled size.
			/// </summary>
			public static IntPtr ReadSYSTEMTIME(IntPtr intPtr, out SYSTEMTIME time)
			{
				time = (SYSTEMTIME)Marshal.PtrToStructure(intPtr, typeof(SYSTEMTIME));
				return (IntPtr)(intPtr.ToInt64() + Marshal.SizeOf(typeof(SYSTEMTIME)));
			}

			/// <summary>
			/// Copies data plus its terminating zero and returns data.Length + 1; null is written
			/// as an empty string, one zero byte. maxLength counts the terminator, so a limit of 65
			/// accepts at most 64 characters and throws EU_ERROR_BAD_PARAMETER beyond that. -1
			/// means no limit. The text is converted into a temporary unmanaged copy, which is
			/// freed after copying.
			/// </summary>
			public static int CopyStringToIntPtr(string data, IntPtr intPtr, int maxLength = -1)
			{
				if (data == null)
				{
					data = "";
				}

				int dataLength = data.Length + 1;

				if (maxLength != -1 && dataLength > maxLength)
				{
					throw new EUSignCPException(EU_ERROR_BAD_PARAMETER);
				}

				IntPtr newIntPtr = IEUSignCP.StringToHGlobalAnsi(data);

				IEUSignCP.CopyMemory(intPtr, newIntPtr, (uint)dataLength);

				Marshal.FreeHGlobal(newIntPtr);

				return dataLength;
			}

			/// <summary>
			/// With a maxLength, the returned pointer skips the whole fixed-width field: writing
			/// "abc" with maxLength 65 copies 4 bytes and returns intPtr + 65. The rest of the
			/// field is left as it was. Without a limit the pointer moves by length + 1.
			/// </summary>
			public static IntPtr WriteStringToIntPtr(string data, IntPtr intPtr, int maxLength = -1)
			{
				int dataLength = CopyStringToIntPtr(data, intPtr, maxLength);

				if (maxLength != -1)
				{
					dataLength = maxLength;
				}

				return (IntPtr)(intPtr.ToInt64() + dataLength);
			}


			/// <summary>
			/// Builds two parallel unmanaged tables: pointers to copies of each byte array, and
			/// their lengths as DWORDs. On success both go out through the ref parameters and the
			/// caller owns them. Release them with FreeArraysOfBytesInIntPtr using the same count.
			/// </summary>
			public static void CopyArraysOfBytesToIntPtr(byte[][] array, ref IntPtr intArraysPointer, ref IntPtr intArraysLengthPointer)
			{
				IntPtr intArrayPointer = IntPtr.Zero;
				IntPtr intLengthPointer = IntPtr.Zero;

				int nCount = array.Length;

				try
				{
					intArrayPointer = Marshal.AllocHGlobal((int)PTR_SIZE * nCount);
					intLengthPointer = Marshal.AllocHGlobal((int)DWORD_SIZE * nCount);

					if (intArrayPointer == IntPtr.Zero || intLengthPointer == IntPtr.Zero)
					{
						throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
					}

					// Every slot is zeroed before any copy so that, if a later element fails,
					// cleanup frees only the slots already filled.
					for (int i = 0; i < nCount; i++)
					{
						Marshal.WriteIntPtr(intArrayPointer, i * ((int)PTR_SIZE), IntPtr.Zero);
					}

					for (int i = 0; i < nCount; i++)
					{
						IntPtr newIntArrayPointer = IntPtr.Zero;

						int arrayLength = array[i].Length;

						newIntArrayPointer = Marshal.AllocHGlobal((int)arrayLength);

						if (newIntArrayPointer == IntPtr.Zero)
						{
							throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
						}

						Marshal.Copy(array[i], 0, newIntArrayPointer, arrayLength);

						Marshal.WriteIntPtr(intArrayPointer, i * ((int)PTR_SIZE), newIntArrayPointer);
						WriteDWORD(intLengthPointer, i * ((int)DWORD_SIZE), arrayLength);
					}

					intArraysPointer = intArrayPointer;
					intArraysLengthPointer = intLengthPointer;
				}
				catch (Exception)
				{
					// Any failure, whatever its cause, frees what was allocated and is reported as
					// EU_ERROR_MEMORY_ALLOCATION; the ref parameters stay unchanged.
					EUMarshal.FreeArraysOfBytesInIntPtr(nCount, intArrayPointer, intLengthPointer);
					throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
				}
			}

			/// <summary>
			/// Frees each nonzero element pointer, then the pointer table, then the length table.
			/// Zero table pointers are skipped and exceptions are swallowed, so partly built tables
			/// can be passed.
			/// </summary>
			public static void FreeArraysOfBytesInIntPtr(int count, IntPtr intArraysPointer, IntPtr intArraysLengthPointer)
			{
				try
				{
					if (intArraysPointer != IntPtr.Zero)
					{

						for (int i = 0; i < count; i++)
						{
							IntPtr intArrayPointer = Marshal.ReadIntPtr(intArraysPointer, Marshal.SizeOf(typeof(IntPtr)) * i);

							if (intArrayPointer != IntPtr.Zero)
							{
								Marshal.FreeHGlobal(intArrayPointer);
							}
						}

						Marshal.FreeHGlobal(intArraysPointer);
					}

					if (intArraysLengthPointer != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(intArraysLengthPointer);
					}
				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// Accepts only the exact pattern "dd.MM.yyyy HH:mm:ss". On any parse failure,
			/// including null, it returns false and time stays all zero. Milliseconds and day of
			/// week are never set.
			/// </summary>
			public static bool StringToSystemTime(string timeString, out SYSTEMTIME time)
			{
				time = new SYSTEMTIME();

				try
				{
					DateTime dt = DateTime.ParseExact(timeString, "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); ;

					time.wYear = (short)dt.Year;
					time.wMonth = (short)dt.Month;
					time.wDay = (short)dt.Day;
					time.wHour = (short)dt.Hour;
					time.wMinute = (short)dt.Minute;
					time.wSecond = (short)dt.Second;

					return true;
				}
				catch (Exception)
				{
				}

				return false;
			}

			/// <summary>
			/// Milliseconds are dropped. Fields that form no valid date, such as the zero month of
			/// a default SYSTEMTIME, make the DateTime constructor throw, which gives false and a
			/// null string.
			/// </summary>
			public static bool SystemTimeToString(SYSTEMTIME time, out string timeString)
			{
				try
				{
					DateTime dt = new DateTime((int)time.wYear, (int)time.wMonth, (int)time.wDay, (int)time.wHour, (int)time.wMinute, (int)time.wSecond);
					timeString = dt.ToString("dd.MM.yyyy HH:mm:ss");
					return true;
				}
				catch (Exception)
				{
					timeString = null;
				}

				return false;
			}

			/// <summary>
			/// No buffer; every Get method rejects such an instance with EU_ERROR_BAD_PARAMETER.
			/// </summary>
			public EUMarshal()
			{
				_isLibraryDataPtr = false;

				_context = IntPtr.Zero;
				_dataLength = 0;
				_intDataPtr = IntPtr.Zero;
				_intBinaryDataLengthPtr = IntPtr.Zero;
			}

			/// <summary>
			/// Allocates dataLength bytes, left uninitialized.
			/// </summary>
			public EUMarshal(int dataLength)
			{
				_isLibraryDataPtr = false;

				_context = IntPtr.Zero;
				_dataLength = dataLength;
				_intBinaryDataLengthPtr = IntPtr.Zero;

				_intDataPtr = Marshal.AllocHGlobal(_dataLength);

				if (_intDataPtr == IntPtr.Zero)
				{
					throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
				}
			}

			/// <summary>
			/// Output mode allocates one pointer-sized slot and zeroes it, so it reads as null
			/// until native code stores a result address. With isBinaryDataPtr a DWORD length slot
			/// is added, which GetBinaryData and Unicode GetStringData require.
			/// </summary>
			public EUMarshal(Boolean isBinaryDataPtr, IntPtr context = default(IntPtr))
			{
				_isLibraryDataPtr = true;

				_context = context;
				_intBinaryDataLengthPtr = IntPtr.Zero;

				_dataLength = (int)PTR_SIZE;

				_intDataPtr = Marshal.AllocHGlobal(_dataLength);

				if (_intDataPtr == IntPtr.Zero)
				{
					throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
				}

				Marshal.WriteIntPtr(_intDataPtr, IntPtr.Zero);

				if (isBinaryDataPtr)
				{
					_intBinaryDataLengthPtr = Marshal.AllocHGlobal(DWORD_SIZE);

					if (_intBinaryDataLengthPtr == IntPtr.Zero)
					{
						throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
					}
				}
			}

			/// <summary>
			/// Copies the array into a new buffer of the same length.
			/// </summary>
			public EUMarshal(byte[] array)
			{
				_isLibraryDataPtr = false;

				_context = IntPtr.Zero;
				_intBinaryDataLengthPtr = IntPtr.Zero;
				_dataLength = array.Length;

				_intDataPtr = Marshal.AllocHGlobal(_dataLength);

				if (_intDataPtr == IntPtr.Zero)
				{
					throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
				}

				Marshal.Copy(array, 0, _intDataPtr, _dataLength);
			}

			public EUMarshal(string aString, Boolean isANSI = true)
			{
				_isLibraryDataPtr = false;

				_context = IntPtr.Zero;
				_intBinaryDataLengthPtr = IntPtr.Zero;

				// ANSI length is the character count without the terminator that the conversion
				// appends; Unicode length is two bytes per UTF-16 unit, again without the
				// terminator.
				if (isANSI)
				{
					_dataLength = aString.Length;
					_intDataPtr = IEUSignCP.StringToHGlobalAnsi(aString);
				}
				else
				{
					_dataLength = aString.Length * 2;
					_intDataPtr = Marshal.StringToHGlobalUni(aString);
				}

				if (_intDataPtr == IntPtr.Zero)
				{
					throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
				}
			}

			/// <summary>
			/// Packs the strings as a zero-separated list ending in an extra zero byte, which is
			/// the layout GetStringsData reads back. For {"ab","c"} the buffer is "ab\0c\0\0":
			/// _dataLength = 3 + 2 + 1 = 6, and one spare byte is allocated. An empty array yields
			/// a single zero byte.
			/// </summary>
			public EUMarshal(string[] aStrings)
			{
				long intPtrOffset = 0;

				_isLibraryDataPtr = false;

				_context = IntPtr.Zero;
				_dataLength = 0;
				_intBinaryDataLengthPtr = IntPtr.Zero;

				foreach (var aString in aStrings)
				{
					this._dataLength += aString.Length + 1;
				}
				this._dataLength++;


				_intDataPtr = Marshal.AllocHGlobal(_dataLength + 1);

				if (_intDataPtr == IntPtr.Zero)
				{
					throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
				}

				foreach (var aString in aStrings)
				{
					intPtrOffset += CopyStringToIntPtr(aString, (IntPtr)(((IntPtr)_intDataPtr).ToInt64() + intPtrOffset));
				}


				// Final zero that ends the list after the last string's own terminator.
				Marshal.WriteByte((IntPtr)(((IntPtr)_intDataPtr).ToInt64() + intPtrOffset), 0);
			}

			/// <summary>
			/// Writes each flag as a 32-bit 0 or 1 in BOOL_SIZE steps.
			/// </summary>
			public EUMarshal(Boolean[] array)
			{
				_isLibraryDataPtr = false;

				_context = IntPtr.Zero;
				_intBinaryDataLengthPtr = IntPtr.Zero;

				_dataLength = array.Length;

				_intDataPtr = Marshal.AllocHGlobal(_dataLength * (int)BOOL_SIZE);

				if (_intDataPtr == IntPtr.Zero)
				{
					throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
				}

				IntPtr a = _intDataPtr;
				for (int i = 0; i < _dataLength; i++)
				{
					Marshal.WriteInt32(a, array[i] ? 1 : 0);
					a = (IntPtr)(((IntPtr)a).ToInt64() + (int)BOOL_SIZE);
				}
			}

			/// <summary>
			/// Writes typeIndex and deviceIndex as DWORDs, then the password in a fixed 65-byte
			/// field. Every failure, including a password too long for its field, surfaces as
			/// EU_ERROR_MEMORY_ALLOCATION because the catch replaces the original exception.
			/// </summary>
			public EUMarshal(IEUSignCP.EU_KEY_MEDIA keyMedia)
			{
				_isLibraryDataPtr = false;

				_context = IntPtr.Zero;
				_dataLength = (int)EUMarshal.EU_KEY_MEDIA_SIZE;
				_intBinaryDataLengthPtr = IntPtr.Zero;

				try
				{
					_intDataPtr = Marshal.AllocHGlobal(_dataLength);

					IntPtr a = _intDataPtr;

					a = EUMarshal.WriteDWORD(a, keyMedia.typeIndex);
					a = EUMarshal.WriteDWORD(a, keyMedia.deviceIndex);
					a = EUMarshal.WriteStringToIntPtr(keyMedia.password, a, 65);
				}
				catch (Exception)
				{
					throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
				}
			}


			public EUMarshal(IEUSignCP.SYSTEMTIME time)
			{
				_isLibraryDataPtr = false;

				_context = IntPtr.Zero;
				// Buffer size is the marshalled size of SYSTEMTIME, and the struct is copied in
				// unchanged.
				_dataLength = Marshal.SizeOf<SYSTEMTIME>(time);
				_intBinaryDataLengthPtr = IntPtr.Zero;

				try
				{
					_intDataPtr = Marshal.AllocHGlobal(_dataLength);

					Marshal.StructureToPtr(time, _intDataPtr, false);
				}
				catch (Exception)
				{
					throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
				}
			}

			public EUMarshal(IEUSignCP.EU_USER_INFO userInfo)
			{

				_isLibraryDataPtr = false;

				_context = IntPtr.Zero;
				_dataLength = (int)EUMarshal.EU_USER_INFO_SIZE;
				_intBinaryDataLengthPtr = IntPtr.Zero;

				try
				{
					_intDataPtr = Marshal.AllocHGlobal(_dataLength);


					IntPtr a = _intDataPtr;

					// Lays out a version-3 user-info record: the DWORD version, then each text
					// field in a fixed-width slot whose width includes the terminator. A value too
					// long for its slot is reported as EU_ERROR_MEMORY_ALLOCATION.
					a = WriteDWORD(a, 3);

					a = WriteStringToIntPtr(userInfo.commonName, a, 65);
					a = WriteStringToIntPtr(userInfo.locality, a, 129);
					a = WriteStringToIntPtr(userInfo.state, a, 129);
					a = WriteStringToIntPtr(userInfo.organization, a, 65);
					a = WriteStringToIntPtr(userInfo.orgUnit, a, 65);
					a = WriteStringToIntPtr(userInfo.title, a, 65);
					a = WriteStringToIntPtr(userInfo.street, a, 129);
					a = WriteStringToIntPtr(userInfo.phone, a, 33);
					a = WriteStringToIntPtr(userInfo.surname, a, EU_SURNAME_MAX_LENGTH);
					a = WriteStringToIntPtr(userInfo.givenname, a, 33);
					a = WriteStringToIntPtr(userInfo.email, a, 129);
					a = WriteStringToIntPtr(userInfo.dns, a, 257);
					a = WriteStringToIntPtr(userInfo.edrpouCode, a, 11);
					a = WriteStringToIntPtr(userInfo.drfoCode, a, 11);
					a = WriteStringToIntPtr(userInfo.nbuCode, a, 7);
					a = WriteStringToIntPtr(userInfo.spfmCode, a, 7);
					a = WriteStringToIntPtr(userInfo.oCode, a, 33);
					a = WriteStringToIntPtr(userInfo.ouCode, a, 33);
					a = WriteStringToIntPtr(userInfo.userCode, a, 33);
					a = WriteStringToIntPtr(userInfo.upn, a, 257);
					a = WriteStringToIntPtr(userInfo.unzr, a, EU_UNZR_MAX_LENGTH);
					a = WriteStringToIntPtr(userInfo.country, a, 3);
				}
				catch (Exception)
				{
					throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
				}
			}

			/// <summary>
			/// Calls FreeData when the instance is collected, swallowing any error so none leaves
			/// the finalizer.
			/// </summary>
			~EUMarshal()
			{
				try
				{
					FreeData();
				}
				catch (Exception)
				{ }
			}

			public IntPtr DataPtr
			{
				get
				{
					return _intDataPtr;
				}
			}

			public IntPtr BinaryDataLengthPtr
			{
				get
				{
					return _intBinaryDataLengthPtr;
				}
			}

			public IntPtr DataLength
			{
				get
				{
					return (IntPtr)_dataLength;
				}
			}


		/// <summary>
		/// Needs both slots, so only an isBinaryDataPtr instance qualifies. The length slot gives
		/// the byte count, and the data slot holds the address of the bytes, which are copied into
		/// a new array. With freeData the instance's memory is released after the copy. Any failure
		/// is rethrown as EU_ERROR_MEMORY_ALLOCATION.
		/// </summary>
		public byte[] GetBinaryData(Boolean freeData = true)
		{
			if (_intDataPtr == IntPtr.Zero || _intBinaryDataLengthPtr == IntPtr.Zero)
			{
				throw new EUSignCPException(EU_ERROR_BAD_PARAMETER);
			}

			try
			{
				int dataLength = 0;

				EUMarshal.ReadDWORD(_intBinaryDataLengthPtr, out dataLength);

				IntPtr intPtr = Marshal.ReadIntPtr(_intDataPtr);

				byte[] data = new byte[dataLength];

				Marshal.Copy(intPtr, data, 0, dataLength);

				if (freeData)
				{
					FreeData();
				}

				return data;
			}
			catch (Exception)
			{
				throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
			}
		}

		/// <summary>
		/// In output mode the slot is dereferenced; otherwise the buffer itself is read. ANSI
		/// reading stops at the first zero byte.
		/// </summary>
		public string GetStringData(Boolean freeData = true, Boolean isANSI = true)
		{
			if (_intDataPtr == IntPtr.Zero || (!isANSI && _intBinaryDataLengthPtr == IntPtr.Zero))
			{
				throw new EUSignCPException(EU_ERROR_BAD_PARAMETER);
			}

			try
			{
				string data;
				IntPtr intPtr;

				if (_isLibraryDataPtr)
				{
					intPtr = Marshal.ReadIntPtr(_intDataPtr);
				}
				else
				{
					intPtr = _intDataPtr;
				}

				if (isANSI)
				{
					data = IEUSignCP.PtrToStringAnsi(intPtr);
				}
				else
				{
					int dataLength = 0;

					EUMarshal.ReadDWORD(_intBinaryDataLengthPtr, out dataLength);

					// The Unicode length slot holds a byte count that must be even: 10 bytes give
					// 5 characters, 9 bytes throw. That BAD_PARAMETER is caught below and rethrown
					// as EU_ERROR_MEMORY_ALLOCATION.
					if (dataLength % 2 != 0)
					{
						throw new EUSignCPException(EU_ERROR_BAD_PARAMETER);
					}

					dataLength /= 2;

					data = Marshal.PtrToStringUni(intPtr, dataLength);
				}

				if (freeData)
				{
					FreeData();
				}

				return data;
			}
			catch (Exception)
			{
				throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
			}
		}

		/// <summary>
		/// Reads back the zero-separated list built by the string[] constructor, dereferencing the
		/// slot in output mode.
		/// </summary>
		public string[] GetStringsData(Boolean freeData = true)
		{
			if (_intDataPtr == IntPtr.Zero)
			{
				throw new EUSignCPException(EU_ERROR_BAD_PARAMETER);
			}

			try
			{
				int nLength = 0;
				string[] data;
				string a;
				IntPtr intPtr;

				if (_isLibraryDataPtr)
				{
					intPtr = Marshal.ReadIntPtr(_intDataPtr);
				}
				else
				{
					intPtr = _intDataPtr;
				}

				// First pass counts strings, stopping when the byte after a terminator is zero.
				// The do-while always counts at least one, so a buffer starting with two zero
				// bytes returns one empty string. For "ab\0c\0\0" it steps by 3 then 2, then finds
				// the final zero: two strings.
				var ptr = intPtr;
				do
				{
					a = IEUSignCP.PtrToStringAnsi(ptr);
					nLength++;
					ptr = (IntPtr)(((IntPtr)ptr).ToInt64() + a.Length + 1);
				} while (Marshal.ReadByte(ptr) != 0);

				data = new string[nLength];

				// Second pass copies the counted strings using the same steps.
				ptr = intPtr;
				for (int i = 0; i < nLength; i++)
				{
					data[i] = IEUSignCP.PtrToStringAnsi(ptr);
					ptr = (IntPtr)(((IntPtr)ptr).ToInt64() + data[i].Length + 1);
				}

				if (freeData)
				{
					FreeData();
				}

				return data;
			}
			catch (Exception)
			{
				throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
			}
		}

		/// <summary>
		/// Reads a 32-bit int straight from the buffer, without dereferencing, in either mode.
		/// </summary>
		public int GetIntData(Boolean freeData = true)
		{
			if (_intDataPtr == IntPtr.Zero)
			{
				throw new EUSignCPException(EU_ERROR_BAD_PARAMETER);
			}

			try
			{
				int data = Marshal.ReadInt32(_intDataPtr);

				if (freeData)
				{
					FreeData();
				}

				return data;
			}
			catch (Exception)
			{
				throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
			}
		}

		public int GetDWORDData(Boolean freeData = true)
		{
			if (_intDataPtr == IntPtr.Zero)
			{
				throw new EUSignCPException(EU_ERROR_BAD_PARAMETER);
			}

			try
			{
				int data = 0;

				// Uses the platform DWORD width, so on the 64-bit branch only the low 32 bits
				// survive.
				EUMarshal.ReadDWORD(_intDataPtr, out data);

				if (freeData)
				{
					FreeData();
				}

				return data;
			}
			catch (Exception)
			{
				throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
			}

		}

		public Boolean GetBoolData(Boolean freeData = true)
		{
			// Nonzero counts as true; freeData is passed through.
			return (this.GetIntData(freeData) != 0);
		}

		public IntPtr GetPointerData(Boolean freeData = true)
		{
			if (_intDataPtr == IntPtr.Zero)
			{
				throw new EUSignCPException(EU_ERROR_BAD_PARAMETER);
			}

			try
			{
				// Returns the address stored in the slot. With freeData the instance's memory is
				// released, but not the memory at the returned address.
				IntPtr data = Marshal.ReadIntPtr(_intDataPtr);

				if (freeData)
				{
					FreeData();
				}

				return data;
			}
			catch (Exception)
			{
				throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
			}
		}
		}
    }
}
