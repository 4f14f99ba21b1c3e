/*
 * Wraps the native envelope (encrypt for several recipients) and develop (decrypt) calls, turning
 * managed arguments into native pointers with EUMarshal and passing back the library's integer
 * result codes. Each method marshals its inputs, makes exactly one native EU* call and, on
 * success, copies any output into its ref or out parameters. Recipients are named in one of three
 * ways: parallel issuer and serial string arrays, a jagged array of certificate bytes copied into
 * native memory, or a single string. For in-memory data, the caller picks string or binary output
 * by which ref argument it passes non-null. Exceptions become codes (the EUSignCPException code or
 * EU_ERROR_UNKNOWN), and finally blocks release output buffers, certificate copies and sender-info
 * blocks.
 */
using System;
using System.Runtime.InteropServices;

using Common.EUSignStandard;

namespace Common.EUSignDroid
{
	public partial class IEUSignCP
	{
		/// Зашифровывает файл для нескольких получателей, заданных издателями и серийными номерами сертификатов
		private static int EnvelopFileExInternal(String[] recipientsCertIssuers, String[] recipientsCertSerials, bool signData, String fileName, String envelopedFileName)
		{
			// Issuers and serials are marshalled as two separate arrays and passed side by side to
			// the native call; no length or pairing check is made here, so keeping issuer i with
			// serial i is left to the caller.
			try
			{
				EUMarshal recipientsCertIssuersM = new EUMarshal(recipientsCertIssuers);
				EUMarshal recipientsCertSerialsM = new EUMarshal(recipientsCertSerials);
				EUMarshal fileNameM = new EUMarshal(fileName, true);
				EUMarshal envelopedFileNameM = new EUMarshal(envelopedFileName, true);
				// signData becomes the 1 or 0 integer flag of the native signature; the native
				// return value is cast to int and compared with EU_ERROR_NONE.
				int res = (int)EUEnvelopFileEx(recipientsCertIssuersM.DataPtr, recipientsCertSerialsM.DataPtr, 
							signData ? 1 : 0, fileNameM.DataPtr, envelopedFileNameM.DataPtr);
				// A native failure code is returned unchanged, so callers get the library's own
				// error numbers rather than an exception.
				if(res != EU_ERROR_NONE)
					return res;
			}
			catch(EUSignCPException exception)
			{
				// An EUSignCPException raised anywhere in the try block is turned back into the
				// error code it carries, so every exit yields an int.
				return exception.errorCode;
			}
			catch(Exception e)
			{
				// Any other exception collapses into EU_ERROR_UNKNOWN, so its type and message do
				// not reach the caller.
				return EU_ERROR_UNKNOWN;
			}
			return EU_ERROR_NONE;
		}

		/// Зашифровывает файл для нескольких получателей с заданным алгоритмом шифрования
		private static int EnvelopFileRSAExInternal(EU_CONTENT_ENC_ALGO_TYPE algo, String[] recipientsCertIssuers, String[] recipientsCertSerials, bool signData, String fileName, String envelopedFileName)
		{
			try
			{
				EUMarshal recipientsCertIssuersM = new EUMarshal(recipientsCertIssuers);
				EUMarshal recipientsCertSerialsM = new EUMarshal(recipientsCertSerials);
				EUMarshal fileNameM = new EUMarshal(fileName, true);
				EUMarshal envelopedFileNameM = new EUMarshal(envelopedFileName, true);
				// Same flow as EnvelopFileExInternal, except the algorithm enum goes first, cast
				// through int to IntPtr, so its numeric enum value is what the native side
				// receives.
				int res = (int)EUEnvelopFileRSAEx((IntPtr)(int)algo, recipientsCertIssuersM.DataPtr, recipientsCertSerialsM.DataPtr, 
							signData ? 1 : 0, fileNameM.DataPtr, envelopedFileNameM.DataPtr);
				if(res != EU_ERROR_NONE)
					return res;
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			return EU_ERROR_NONE;
		}

		/// Зашифровывает данные для нескольких получателей по их сертификатам
		private static int EnvelopDataToRecipientsInternal(byte[][] recipientCerts, bool signData, String dataString, byte[] dataBinary,
													ref String envelopedDataString, ref byte[] envelopedDataBinary)
		{
			// Both certificate pointers start as IntPtr.Zero so they are definitely assigned when
			// the finally block hands them to FreeArraysOfBytesInIntPtr, even if an exception is
			// thrown before the copy.
			IntPtr recipientCertsPtr = IntPtr.Zero;
			IntPtr recipientCertsLenPtr = IntPtr.Zero;
			EUMarshal dataM = null;
			EUMarshal envelopedDataStringM = null;
			EUMarshal envelopedDataBinaryM = null;
			try
			{
				// dataM starts as an empty marshal so that, when both dataString and dataBinary
				// are null, the native call still reads DataPtr and DataLength from a real object
				// rather than a null reference.
				dataM = new EUMarshal();
				// Copies every certificate byte array into native memory and sets the two pointers
				// used below as the certificate data and their lengths; the count sent alongside
				// is recipientCerts.Length, so three certificates give a count of 3.
				EUMarshal.CopyArraysOfBytesToIntPtr(recipientCerts, ref recipientCertsPtr, ref recipientCertsLenPtr);
				// dataString takes precedence over dataBinary; a data string is marshalled with
				// false as the second argument, whereas paths in this file use true.
				if(dataString != null)
					dataM = new EUMarshal(dataString, false);
				else if(dataBinary != null)
					dataM = new EUMarshal(dataBinary);
				// Both output marshals start empty, and at most one is replaced: a non-null
				// envelopedDataString selects string output, otherwise a non-null
				// envelopedDataBinary selects binary output; the values passed in are only tested
				// for null, never read.
				envelopedDataStringM = new EUMarshal();
				envelopedDataBinaryM = new EUMarshal();
				if(envelopedDataString != null)
					envelopedDataStringM = new EUMarshal(false);
				else if(envelopedDataBinary != null)
					envelopedDataBinaryM = new EUMarshal(true);
				// Both output marshals are passed whichever form was requested, and the length
				// pointer always comes from the binary one.
				int res = (int)EUEnvelopDataToRecipients((IntPtr)recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr, signData ? 1 : 0, dataM.DataPtr, dataM.DataLength, 
                    envelopedDataStringM.DataPtr, envelopedDataBinaryM.DataPtr, envelopedDataBinaryM.BinaryDataLengthPtr);
				// On failure the ref arguments keep what the caller passed in, while the finally
				// block still releases the certificate copies and output buffers.
				if(res != EU_ERROR_NONE)
					return res;

				// Output is read back with the same precedence it was requested with; if both ref
				// arguments were null, only the code comes back.
				if(envelopedDataString != null)
					envelopedDataString = envelopedDataStringM.GetStringData(true, true);
				else if(envelopedDataBinary != null)
					envelopedDataBinary = envelopedDataBinaryM.GetBinaryData(true);
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// Runs on every exit, including an early return with a native error, so the
				// certificate copies are released; output marshals are freed only if they were
				// created.
				EUMarshal.FreeArraysOfBytesInIntPtr(recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr);
				if(envelopedDataStringM != null)
					envelopedDataStringM.FreeData();
				if(envelopedDataBinaryM != null)
					envelopedDataBinaryM.FreeData();
			}
			return EU_ERROR_NONE;
		}

		/// Зашифровывает данные для нескольких получателей по их сертификатам с заданным алгоритмом шифрования
		private static int EnvelopDataToRecipientsRSAInternal(EU_CONTENT_ENC_ALGO_TYPE algo, byte[][] recipientCerts, bool signData, String dataString, byte[] dataBinary,
													ref String envelopedDataString, ref byte[] envelopedDataBinary)
		{
			IntPtr recipientCertsPtr = IntPtr.Zero;
			IntPtr recipientCertsLenPtr = IntPtr.Zero;
			EUMarshal dataM = null;
			EUMarshal envelopedDataStringM = null;
			EUMarshal envelopedDataBinaryM = null;
			try
			{
				dataM = new EUMarshal();
				EUMarshal.CopyArraysOfBytesToIntPtr(recipientCerts, ref recipientCertsPtr, ref recipientCertsLenPtr);
				if(dataString != null)
					dataM = new EUMarshal(dataString, false);
				else if(dataBinary != null)
					dataM = new EUMarshal(dataBinary);
				envelopedDataStringM = new EUMarshal();
				envelopedDataBinaryM = new EUMarshal();
				if(envelopedDataString != null)
					envelopedDataStringM = new EUMarshal(false);
				else if(envelopedDataBinary != null)
					envelopedDataBinaryM = new EUMarshal(true);
				// Identical to EnvelopDataToRecipientsInternal except that the algorithm value,
				// cast through int to IntPtr, comes before the recipient count.
				int res = (int)EUEnvelopDataToRecipientsRSA((IntPtr)(int)algo, (IntPtr)recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr, signData ? 1 : 0, 
					dataM.DataPtr, dataM.DataLength, envelopedDataStringM.DataPtr, envelopedDataBinaryM.DataPtr,
					envelopedDataBinaryM.BinaryDataLengthPtr);
				if(res != EU_ERROR_NONE)
					return res;

				if(envelopedDataString != null)
					envelopedDataString = envelopedDataStringM.GetStringData(true, true);
				else if(envelopedDataBinary != null)
					envelopedDataBinary = envelopedDataBinaryM.GetBinaryData(true);
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				EUMarshal.FreeArraysOfBytesInIntPtr(recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr);
				if(envelopedDataStringM != null)
					envelopedDataStringM.FreeData();
				if(envelopedDataBinaryM != null)
					envelopedDataBinaryM.FreeData();
			}
			return EU_ERROR_NONE;
		}

		/// Зашифровывает файл для нескольких получателей по их сертификатам
		private static int EnvelopFileToRecipientsInternal(byte[][] recipientCerts, bool signData, String fileName, String envelopedFileName)
		{
			IntPtr recipientCertsPtr = IntPtr.Zero;
			IntPtr recipientCertsLenPtr = IntPtr.Zero;
			try
			{
				// Paths are marshalled before the certificates are copied, so an exception from a
				// path leaves both certificate pointers at IntPtr.Zero when the finally block
				// runs.
				EUMarshal fileNameM = new EUMarshal(fileName, true);
				EUMarshal envelopedFileNameM = new EUMarshal(envelopedFileName, true);
				EUMarshal.CopyArraysOfBytesToIntPtr(recipientCerts, ref recipientCertsPtr, ref recipientCertsLenPtr);
				// No output buffers are needed because the result goes to envelopedFileName; only
				// the code is returned.
				int res = (int)EUEnvelopFileToRecipients((IntPtr)recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr, signData ? 1 : 0, fileNameM.DataPtr, envelopedFileNameM.DataPtr);
				if(res != EU_ERROR_NONE)
					return res;
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// Releases the certificate copies on every exit, including a native error code.
				EUMarshal.FreeArraysOfBytesInIntPtr(recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr);
			}
			return EU_ERROR_NONE;
		}

		/// Зашифровывает файл для нескольких получателей по их сертификатам с заданным алгоритмом шифрования
		private static int EnvelopFileToRecipientsRSAInternal(EU_CONTENT_ENC_ALGO_TYPE algo, byte[][] recipientCerts, bool signData, String fileName, String envelopedFileName)
		{
			IntPtr recipientCertsPtr = IntPtr.Zero;
			IntPtr recipientCertsLenPtr = IntPtr.Zero;
			try
			{
				EUMarshal fileNameM = new EUMarshal(fileName, true);
				EUMarshal envelopedFileNameM = new EUMarshal(envelopedFileName, true);
				EUMarshal.CopyArraysOfBytesToIntPtr(recipientCerts, ref recipientCertsPtr, ref recipientCertsLenPtr);
				// File counterpart of the algorithm-specific data method: the algorithm, cast
				// through int to IntPtr, precedes the count, certificates, flag and the two paths.
				int res = (int)EUEnvelopFileToRecipientsRSA((IntPtr)(int)algo, (IntPtr)recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr, signData ? 1 : 0, 
					fileNameM.DataPtr, envelopedFileNameM.DataPtr);
				if(res != EU_ERROR_NONE)
					return res;
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				EUMarshal.FreeArraysOfBytesInIntPtr(recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr);
			}
			return EU_ERROR_NONE;
		}

		/// Зашифровывает данные для нескольких получателей с динамическим ключом
		private static int EnvelopDataExWithDynamicKeyInternal(String[] recipientsCertIssuers, String[] recipientsCertSerials, bool signData, bool appendCert,
													String dataString, byte[] dataBinary, ref String envelopedDataString, ref byte[] envelopedDataBinary)
		{
			// Only the output marshals are declared outside the try, since they are the only
			// objects the finally block frees.
			EUMarshal envelopedDataStringM = null;
			EUMarshal envelopedDataBinaryM = null;
			
			try
			{
				EUMarshal recipientsCertIssuersM = new EUMarshal(recipientsCertIssuers);
				EUMarshal recipientsCertSerialsM = new EUMarshal(recipientsCertSerials);
				EUMarshal dataM = new EUMarshal();
				if(dataString != null)
					dataM = new EUMarshal(dataString, false);
				else if(dataBinary != null)
					dataM = new EUMarshal(dataBinary);
				envelopedDataStringM = new EUMarshal();
				envelopedDataBinaryM = new EUMarshal();
				if(envelopedDataString != null)
					envelopedDataStringM = new EUMarshal(false);
				else if(envelopedDataBinary != null)
					envelopedDataBinaryM = new EUMarshal(true);

				// appendCert is sent as a second 1 or 0 flag right after signData; recipients are
				// named by issuer and serial arrays as in EnvelopFileExInternal, not by
				// certificate bytes.
				int res = (int)EUEnvelopDataExWithDynamicKey(recipientsCertIssuersM.DataPtr, recipientsCertSerialsM.DataPtr, signData ? 1 : 0, appendCert ? 1 : 0, dataM.DataPtr, dataM.DataLength, 
					envelopedDataStringM.DataPtr, envelopedDataBinaryM.DataPtr, envelopedDataBinaryM.BinaryDataLengthPtr);

				if(res != EU_ERROR_NONE)
					return res;

				// Output selection and read-back follow the same string-before-binary rule as the
				// certificate-based data methods.
				if(envelopedDataString != null)
					envelopedDataString = envelopedDataStringM.GetStringData(true, true);
				else if(envelopedDataBinary != null)
					envelopedDataBinary = envelopedDataBinaryM.GetBinaryData(true);
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if(envelopedDataStringM != null)
					envelopedDataStringM.FreeData();
				if(envelopedDataBinaryM != null)
					envelopedDataBinaryM.FreeData();
			}
			return EU_ERROR_NONE;
		}

		/// Зашифровывает файл для нескольких получателей с динамическим ключом
		private static int EnvelopFileExWithDynamicKeyInternal(String[] recipientsCertIssuers, String[] recipientsCertSerials, bool signData, bool appendCert, String fileName, String envelopedFileName)
		{
			try
			{
				EUMarshal recipientsCertIssuersM = new EUMarshal(recipientsCertIssuers);
				EUMarshal recipientsCertSerialsM = new EUMarshal(recipientsCertSerials);
				EUMarshal fileNameM = new EUMarshal(fileName, true);
				EUMarshal envelopedFileNameM = new EUMarshal(envelopedFileName, true);
				// File form of the dynamic-key data method: same issuer and serial arrays and the
				// two flags, with the input and output paths in place of buffers, so nothing needs
				// freeing afterwards.
				int res = (int)EUEnvelopFileExWithDynamicKey(recipientsCertIssuersM.DataPtr, recipientsCertSerialsM.DataPtr, 
					signData ? 1 : 0, appendCert ? 1 : 0, fileNameM.DataPtr, envelopedFileNameM.DataPtr);
				if(res != EU_ERROR_NONE)
					return res;
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			return EU_ERROR_NONE;
		}

		/// Зашифровывает данные для нескольких получателей по их сертификатам с динамическим ключом
		private static int EnvelopDataToRecipientsWithDynamicKeyInternal(byte[][] recipientCerts, bool signData, bool appendCert, String dataString, byte[] dataBinary,
													ref String envelopedDataString, ref byte[] envelopedDataBinary)
		{
			IntPtr recipientCertsPtr = IntPtr.Zero;
			IntPtr recipientCertsLenPtr = IntPtr.Zero;
			EUMarshal dataM = null;
			EUMarshal envelopedDataStringM = null;
			EUMarshal envelopedDataBinaryM = null;
			try
			{
				dataM = new EUMarshal();
				// Certificate copy, input selection and output selection match
				// EnvelopDataToRecipientsInternal; only the extra appendCert flag differs in the
				// native call.
				EUMarshal.CopyArraysOfBytesToIntPtr(recipientCerts, ref recipientCertsPtr, ref recipientCertsLenPtr);
				if(dataString != null)
					dataM = new EUMarshal(dataString, false);
				else if(dataBinary != null)
					dataM = new EUMarshal(dataBinary);
				envelopedDataStringM = new EUMarshal();
				envelopedDataBinaryM = new EUMarshal();
				if(envelopedDataString != null)
					envelopedDataStringM = new EUMarshal(false);
				else if(envelopedDataBinary != null)
					envelopedDataBinaryM = new EUMarshal(true);
				// Argument order is count, certificate data, certificate lengths, signData flag,
				// appendCert flag, then input data and the three output slots.
				int res = (int)EUEnvelopDataToRecipientsWithDynamicKey((IntPtr)recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr, 
					signData ? 1 : 0, appendCert ? 1 : 0, dataM.DataPtr, dataM.DataLength, 
					envelopedDataStringM.DataPtr, envelopedDataBinaryM.DataPtr, envelopedDataBinaryM.BinaryDataLengthPtr);
				if(res != EU_ERROR_NONE)
					return res;

				if(envelopedDataString != null)
					envelopedDataString = envelopedDataStringM.GetStringData(true, true);
				else if(envelopedDataBinary != null)
					envelopedDataBinary = envelopedDataBinaryM.GetBinaryData(true);
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// The finally block releases the certificate copies and whichever output marshals
				// exist, on success and failure alike.
				EUMarshal.FreeArraysOfBytesInIntPtr(recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr);
				if(envelopedDataStringM != null)
					envelopedDataStringM.FreeData();
				if(envelopedDataBinaryM != null)
					envelopedDataBinaryM.FreeData();
			}
			return EU_ERROR_NONE;
		}

		/// Зашифровывает файл для нескольких получателей по их сертификатам с динамическим ключом
		private static int EnvelopFileToRecipientsWithDynamicKeyInternal(byte[][] recipientCerts, bool signData, bool appendCert, String fileName, String envelopedFileName)
		{
			IntPtr recipientCertsPtr = IntPtr.Zero;
			IntPtr recipientCertsLenPtr = IntPtr.Zero;
			try
			{
				EUMarshal fileNameM = new EUMarshal(fileName, true);
				EUMarshal envelopedFileNameM = new EUMarshal(envelopedFileName, true);
				EUMarshal.CopyArraysOfBytesToIntPtr(recipientCerts, ref recipientCertsPtr, ref recipientCertsLenPtr);
				// Same as EnvelopFileToRecipientsInternal with appendCert added as a 1 or 0 flag
				// after signData.
				int res = (int)EUEnvelopFileToRecipientsWithDynamicKey((IntPtr)recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr, 
					signData ? 1 : 0, appendCert ? 1 : 0, fileNameM.DataPtr, envelopedFileNameM.DataPtr);
				if(res != EU_ERROR_NONE)
					return res;
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				EUMarshal.FreeArraysOfBytesInIntPtr(recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr);
			}
			return EU_ERROR_NONE;
		}

		/// <summary>
		/// Like EnvelopDataToRecipientsInternal with an added recipientAppendType; it is not
		/// checked here and any int value reaches the native side, converted to IntPtr.
		/// </summary>
		private static int EnvelopDataToRecipientsExInternal(byte[][] recipientCerts, int recipientAppendType, bool signData, String dataString, byte[] dataBinary,
													ref String envelopedDataString, ref byte[] envelopedDataBinary)
		{
			IntPtr recipientCertsPtr = IntPtr.Zero;
			IntPtr recipientCertsLenPtr = IntPtr.Zero;
			EUMarshal dataM = null;
			EUMarshal envelopedDataStringM = null;
			EUMarshal envelopedDataBinaryM = null;
			try
			{
				dataM = new EUMarshal();
				EUMarshal.CopyArraysOfBytesToIntPtr(recipientCerts, ref recipientCertsPtr, ref recipientCertsLenPtr);
				if(dataString != null)
					dataM = new EUMarshal(dataString, false);
				else if(dataBinary != null)
					dataM = new EUMarshal(dataBinary);
				envelopedDataStringM = new EUMarshal();
				envelopedDataBinaryM = new EUMarshal();
				if(envelopedDataString != null)
					envelopedDataStringM = new EUMarshal(false);
				else if(envelopedDataBinary != null)
					envelopedDataBinaryM = new EUMarshal(true);
				// recipientAppendType sits between the certificate lengths and the signData flag
				// in the native argument list.
				int res = (int)EUEnvelopDataToRecipientsEx((IntPtr)recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr, (IntPtr)recipientAppendType, signData ? 1 : 0, 
					dataM.DataPtr, dataM.DataLength, envelopedDataStringM.DataPtr, envelopedDataBinaryM.DataPtr, envelopedDataBinaryM.BinaryDataLengthPtr);
				if(res != EU_ERROR_NONE)
					return res;

				if(envelopedDataString != null)
					envelopedDataString = envelopedDataStringM.GetStringData(true, true);
				else if(envelopedDataBinary != null)
					envelopedDataBinary = envelopedDataBinaryM.GetBinaryData(true);
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// As in the other certificate-based methods, cleanup uses recipientCerts.Length as
				// the count, the same value sent to the native call.
				EUMarshal.FreeArraysOfBytesInIntPtr(recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr);
				if(envelopedDataStringM != null)
					envelopedDataStringM.FreeData();
				if(envelopedDataBinaryM != null)
					envelopedDataBinaryM.FreeData();
			}
			return EU_ERROR_NONE;
		}

		/// <summary>
		/// File form of EnvelopDataToRecipientsExInternal: recipientAppendType is passed the same
		/// way, and only the certificate copies need releasing.
		/// </summary>
		private static int EnvelopFileToRecipientsExInternal(byte[][] recipientCerts, int recipientAppendType, bool signData, String fileName, String envelopedFileName)
		{
			IntPtr recipientCertsPtr = IntPtr.Zero;
			IntPtr recipientCertsLenPtr = IntPtr.Zero;
			try
			{
				EUMarshal fileNameM = new EUMarshal(fileName, true);
				EUMarshal envelopedFileNameM = new EUMarshal(envelopedFileName, true);
				EUMarshal.CopyArraysOfBytesToIntPtr(recipientCerts, ref recipientCertsPtr, ref recipientCertsLenPtr);
				int res = (int)EUEnvelopFileToRecipientsEx((IntPtr)recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr, (IntPtr)recipientAppendType, signData ? 1 : 0, 
					fileNameM.DataPtr, envelopedFileNameM.DataPtr);
				if(res != EU_ERROR_NONE)
					return res;
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				EUMarshal.FreeArraysOfBytesInIntPtr(recipientCerts.Length, recipientCertsPtr, recipientCertsLenPtr);
			}
			return EU_ERROR_NONE;
		}

		/// <summary>
		/// Recipients are given by the single string recipientsOCode, marshalled with true like the
		/// paths, together with recipientAppendType; no certificate arrays are copied, so the
		/// finally block frees only the output marshals.
		/// </summary>
		private static int EnvelopDataToRecipientsWithOCodeInternal(String recipientsOCode, int recipientAppendType, bool signData, String dataString, byte[] dataBinary,
													ref String envelopedDataString, ref byte[] envelopedDataBinary)
		{
			EUMarshal envelopedDataStringM = null;
			EUMarshal envelopedDataBinaryM = null;
			try
			{
				EUMarshal recipientsOCodeM = new EUMarshal(recipientsOCode, true);
				EUMarshal dataM = new EUMarshal();
				if(dataString != null)
					dataM = new EUMarshal(dataString, false);
				else if(dataBinary != null)
					dataM = new EUMarshal(dataBinary);
				envelopedDataStringM = new EUMarshal();
				envelopedDataBinaryM = new EUMarshal();
				if(envelopedDataString != null)
					envelopedDataStringM = new EUMarshal(false);
				else if(envelopedDataBinary != null)
					envelopedDataBinaryM = new EUMarshal(true);
				
				// recipientsOCode replaces the count and certificate pointers of the
				// certificate-based calls; the remaining arguments keep the usual order.
				int res = (int)EUEnvelopDataToRecipientsWithOCode(recipientsOCodeM.DataPtr, (IntPtr)recipientAppendType, signData ? 1 : 0, dataM.DataPtr, dataM.DataLength, 
					envelopedDataStringM.DataPtr, envelopedDataBinaryM.DataPtr, envelopedDataBinaryM.BinaryDataLengthPtr);

				if(res != EU_ERROR_NONE)
					return res;

				if(envelopedDataString != null)
					envelopedDataString = envelopedDataStringM.GetStringData(true, true);
				else if(envelopedDataBinary != null)
					envelopedDataBinary = envelopedDataBinaryM.GetBinaryData(true);
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if(envelopedDataStringM != null)
					envelopedDataStringM.FreeData();
				if(envelopedDataBinaryM != null)
					envelopedDataBinaryM.FreeData();
			}
			return EU_ERROR_NONE;
		}

		/// <summary>
		/// Combines new data with a previously enveloped message, supplied as a string or as bytes,
		/// and returns the native result in the form picked by the ref arguments.
		/// </summary>
		private static int EnvelopAppendDataInternal(String dataString, byte[] dataBinary, String previousEnvelopedString, byte[] previousEnvelopedBinary,
													ref String envelopedDataString, ref byte[] envelopedDataBinary)
		{
			EUMarshal envelopedStringWriterM = null;
			EUMarshal envelopedBinaryWriterM = null;
			try
			{
				EUMarshal dataM = new EUMarshal();
				EUMarshal previousEnvelopedStringM = new EUMarshal();
				EUMarshal previousEnvelopedBinaryM = new EUMarshal();
				if(dataString != null)
					dataM = new EUMarshal(dataString, false);
				else if(dataBinary != null)
					dataM = new EUMarshal(dataBinary);

				// previousEnvelopedString takes precedence over previousEnvelopedBinary; if both
				// are null, the empty marshals created above still supply their pointers to the
				// native call.
				if(previousEnvelopedString != null)
					previousEnvelopedStringM = new EUMarshal(previousEnvelopedString, true);
				else if(previousEnvelopedBinary != null)
					previousEnvelopedBinaryM = new EUMarshal(previousEnvelopedBinary);

				// Both writers start empty; only the one for the requested output form is then
				// allocated.
				envelopedStringWriterM = new EUMarshal();
				envelopedBinaryWriterM = new EUMarshal();
				if(envelopedDataString != null)
					envelopedStringWriterM = new EUMarshal(false);
				else if(envelopedDataBinary != null)
					envelopedBinaryWriterM = new EUMarshal(true);

				// Both previous-envelope marshals are passed, but only the binary one contributes
				// a length; the string one is passed as a pointer alone.
				int res = (int)EUEnvelopAppendData(dataM.DataPtr, dataM.DataLength, 
					previousEnvelopedStringM.DataPtr, previousEnvelopedBinaryM.DataPtr, previousEnvelopedBinaryM.DataLength, envelopedStringWriterM.DataPtr, 
					envelopedBinaryWriterM.DataPtr, envelopedBinaryWriterM.BinaryDataLengthPtr);
				if(res != EU_ERROR_NONE)
					return res;

				// The new enveloped result is read only after a success code; on failure the
				// caller's ref values are left untouched.
				if(envelopedDataString != null)
					envelopedDataString = envelopedStringWriterM.GetStringData(true, true);
				else if(envelopedDataBinary != null)
					envelopedDataBinary = envelopedBinaryWriterM.GetBinaryData(true);
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// Only the two writer marshals are released here, on every exit path.
				if(envelopedStringWriterM != null)
					envelopedStringWriterM.FreeData();
				if(envelopedBinaryWriterM != null)
					envelopedBinaryWriterM.FreeData();
			}
			return EU_ERROR_NONE;
		}

		/// <summary>
		/// File form of EnvelopAppendDataInternal: the three paths go to EUEnvelopAppendFile in the
		/// order data file, previous enveloped file, output file.
		/// </summary>
		private static int EnvelopAppendFileInternal(String fileName, String previousEnvelopedFileName, String envelopedFileName)
		{
			try
			{
				EUMarshal fileNameM = new EUMarshal(fileName, true);
				EUMarshal previousEnvelopedFileNameM = new EUMarshal(previousEnvelopedFileName, true);
				EUMarshal envelopedFileNameM = new EUMarshal(envelopedFileName, true);
				int res = (int)EUEnvelopAppendFile(fileNameM.DataPtr, previousEnvelopedFileNameM.DataPtr, envelopedFileNameM.DataPtr);
				if(res != EU_ERROR_NONE)
					return res;
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			return EU_ERROR_NONE;
		}

		/// <summary>
		/// Adds an optional sender certificate to EnvelopAppendDataInternal; when senderCert is
		/// null, the empty marshal's pointer and length are sent instead.
		/// </summary>
		private static int EnvelopAppendDataExInternal(String dataString, byte[] dataBinary, byte[] senderCert, String previousEnvelopedString, byte[] previousEnvelopedBinary,
													ref String envelopedDataString, ref byte[] envelopedDataBinary)
		{
			EUMarshal envelopedStringWriterM = null;
			EUMarshal envelopedBinaryWriterM = null;
			try
			{
				EUMarshal dataM = new EUMarshal();
				EUMarshal senderCertM = new EUMarshal();
				EUMarshal previousEnvelopedStringM = new EUMarshal();
				EUMarshal previousEnvelopedBinaryM = new EUMarshal();
				if(dataString != null)
					dataM = new EUMarshal(dataString, false);
				else if(dataBinary != null)
					dataM = new EUMarshal(dataBinary);
				if(senderCert != null)
					senderCertM = new EUMarshal(senderCert);

				if(previousEnvelopedString != null)
					previousEnvelopedStringM = new EUMarshal(previousEnvelopedString, true);
				else if(previousEnvelopedBinary != null)
					previousEnvelopedBinaryM = new EUMarshal(previousEnvelopedBinary);

				envelopedStringWriterM = new EUMarshal();
				envelopedBinaryWriterM = new EUMarshal();
				if(envelopedDataString != null)
					envelopedStringWriterM = new EUMarshal(false);
				else if(envelopedDataBinary != null)
					envelopedBinaryWriterM = new EUMarshal(true);

				// The sender certificate pointer and length follow the input data and come before
				// the previous envelope and the output slots.
				int res = (int)EUEnvelopAppendDataEx(dataM.DataPtr, dataM.DataLength, senderCertM.DataPtr, senderCertM.DataLength,
					previousEnvelopedStringM.DataPtr, previousEnvelopedBinaryM.DataPtr, previousEnvelopedBinaryM.DataLength, envelopedStringWriterM.DataPtr, 
					envelopedBinaryWriterM.DataPtr, envelopedBinaryWriterM.BinaryDataLengthPtr);
				if(res != EU_ERROR_NONE)
					return res;

				if(envelopedDataString != null)
					envelopedDataString = envelopedStringWriterM.GetStringData(true, true);
				else if(envelopedDataBinary != null)
					envelopedDataBinary = envelopedBinaryWriterM.GetBinaryData(true);
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if(envelopedStringWriterM != null)
					envelopedStringWriterM.FreeData();
				if(envelopedBinaryWriterM != null)
					envelopedBinaryWriterM.FreeData();
			}
			return EU_ERROR_NONE;
		}

		/// <summary>
		/// File form of EnvelopAppendDataExInternal: senderCert is optional, and when null, the
		/// empty marshal supplies its pointer and length.
		/// </summary>
		private static int EnvelopAppendFileExInternal(String fileName, byte[] senderCert, String previousEnvelopedFileName, String envelopedFileName)
		{
			try
			{
				EUMarshal fileNameM = new EUMarshal(fileName, true);
				EUMarshal senderCertM = new EUMarshal();
				EUMarshal previousEnvelopedFileNameM = new EUMarshal(previousEnvelopedFileName, true);
				EUMarshal envelopedFileNameM = new EUMarshal(envelopedFileName, true);
				if(senderCert != null)
					senderCertM = new EUMarshal(senderCert);
				// The sender certificate pair sits between the data file path and the previous
				// enveloped file path.
				int res = (int)EUEnvelopAppendFileEx(fileNameM.DataPtr, senderCertM.DataPtr, senderCertM.DataLength, previousEnvelopedFileNameM.DataPtr, envelopedFileNameM.DataPtr);
				if(res != EU_ERROR_NONE)
					return res;
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			return EU_ERROR_NONE;
		}

		/// <summary>
		/// The out parameters are set before the try so that every return, including native errors
		/// and caught exceptions, leaves data null and senderInfo not filled, with no native
		/// pointer.
		/// </summary>
		private static int DevelopDataExInternal(String envelopedDataString, byte[] envelopedDataBinary, byte[] senderCert, out byte[] data, out EU_SENDER_INFO senderInfo)
		{
			EUMarshal dataM = null;
			EUMarshal intSenderInfoReaderM = null;
			senderInfo = new EU_SENDER_INFO();
			senderInfo.filled = false;
			senderInfo.intSenderInfo = IntPtr.Zero;
			senderInfo.senderInfoPtr = null;
			data = null;
			try
			{
				EUMarshal envelopedDataStringM = new EUMarshal();
				EUMarshal envelopedDataBinaryM = new EUMarshal();
				EUMarshal senderCertM = new EUMarshal();
				// dataM receives the developed bytes; it is created with true, the same argument
				// the envelope methods use for binary output.
				dataM = new EUMarshal(true);
				// A 164-byte native block (4 + 160) receives the sender information; its first
				// 32-bit word is set to 0 before the call, and EU_SENDER_INFO reads the block
				// afterwards.
				intSenderInfoReaderM = new EUMarshal(4 + 160);
				Marshal.WriteInt32(intSenderInfoReaderM.DataPtr, 0);
				if(senderCert != null)
					senderCertM = new EUMarshal(senderCert);

				// The enveloped input is taken from envelopedDataString when it is non-null,
				// otherwise from envelopedDataBinary; the empty defaults cover the case where both
				// are null.
				if(envelopedDataString != null)
					envelopedDataStringM = new EUMarshal(envelopedDataString, true);
				else if(envelopedDataBinary != null)
					envelopedDataBinaryM = new EUMarshal(envelopedDataBinary);
				// Unlike the envelope methods, the developed data always comes back in binary form
				// through dataM and its length pointer.
				int res = (int)EUDevelopDataEx(envelopedDataStringM.DataPtr, envelopedDataBinaryM.DataPtr, envelopedDataBinaryM.DataLength, 
					senderCertM.DataPtr, senderCertM.DataLength, dataM.DataPtr, dataM.BinaryDataLengthPtr, intSenderInfoReaderM.DataPtr);
				if(res != EU_ERROR_NONE)
					return res;

				// If the new EU_SENDER_INFO keeps a non-null senderInfoPtr, the local reference is
				// cleared so the finally block does not free a block senderInfo now refers to;
				// otherwise the finally block releases it.
				senderInfo = new EU_SENDER_INFO(intSenderInfoReaderM);
				if(senderInfo.senderInfoPtr != null)
					intSenderInfoReaderM = null;
				data = dataM.GetBinaryData(true);
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// After a native failure or exception the sender-info block is still referenced
				// here and is freed through FreeSenderInfoInternal with IntPtr.Zero; dataM is
				// freed on every path.
				if(intSenderInfoReaderM != null)
					FreeSenderInfoInternal(intSenderInfoReaderM, IntPtr.Zero);
				if(dataM != null)
					dataM.FreeData();
			}
			return EU_ERROR_NONE;
		}

		/// <summary>
		/// File form of DevelopDataExInternal: decrypted content goes to fileName, so only
		/// senderInfo is returned, using the same 164-byte block, zeroed first word and ownership
		/// hand-off.
		/// </summary>
		private static int DevelopFileExInternal(String envelopedFileName, byte[] senderCert, String fileName, out EU_SENDER_INFO senderInfo)
		{
			EUMarshal senderInfoM = null;
			senderInfo = new EU_SENDER_INFO();
			senderInfo.filled = false;
			senderInfo.intSenderInfo = IntPtr.Zero;
			senderInfo.senderInfoPtr = null;
			try
			{
				EUMarshal fileNameM = new EUMarshal(fileName, true);
				EUMarshal senderCertM = new EUMarshal();
				EUMarshal envelopedFileNameM = new EUMarshal(envelopedFileName, true);
				senderInfoM = new EUMarshal(4 + 160);
				Marshal.WriteInt32(senderInfoM.DataPtr, 0);
				if(senderCert != null)
					senderCertM = new EUMarshal(senderCert);

				// Arguments go in the order enveloped file path, sender certificate pointer and
				// length, output file path, sender-info block.
				int res = (int)EUDevelopFileEx(envelopedFileNameM.DataPtr, senderCertM.DataPtr, senderCertM.DataLength, fileNameM.DataPtr, senderInfoM.DataPtr);
				if(res != EU_ERROR_NONE)
					return res;

				// As in the data variant, a non-null senderInfoPtr means senderInfo now holds the
				// block, so the local reference is dropped before the finally block.
				senderInfo = new EU_SENDER_INFO(senderInfoM);
				if(senderInfo.senderInfoPtr != null)
					senderInfoM = null;
			}
			catch(EUSignCPException exception)
			{
				return exception.errorCode;
			}
			catch(Exception e)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// Frees the sender-info block only when it was not handed to senderInfo, which
				// includes every failure path.
				if(senderInfoM != null)
					FreeSenderInfoInternal(senderInfoM, IntPtr.Zero);
			}
			return EU_ERROR_NONE;
		}
    }
}
