/*
 * Wraps the library's signature counting, signer and time lookups, signing and verification calls
 * so that each returns an integer status instead of throwing. Every method follows the same path:
 * it builds EUMarshal buffers for its inputs and for pointer-sized output cells, calls the library
 * function, converts the filled buffers into managed results, and frees library-owned data in a
 * finally block. A return of 0 means success. A nonzero library result is passed back unchanged,
 * an EUSignCPException yields its errorCode, and any other exception yields EU_ERROR_UNKNOWN. The
 * Continue, End and Begin helpers keep no state of their own, so any link between successive calls
 * lives in the library.
 */
using System;
using System.Runtime.InteropServices;
using Common.EUSignStandard;

namespace Common.EUSignDroid
{
	public partial class IEUSignCP
	{

		#region Verifying functions implemented in library (helper functions)

		/// <summary>
		/// Counts the signatures in a signature given as text or as bytes. When signString is
		/// non-null it is used and signBinary is ignored. When both are null, default EUMarshal
		/// buffers are passed and the library decides the result.
		/// </summary>
		private static int GetSignsCountInternal(
			string signString, 
			byte[] signBinary, 
			out int count)
		{
			// The out value is assigned before anything can fail, so callers always see 0 on an
			// error path.
			count = 0;

			try
			{
				EUMarshal sign_string_marshal = new EUMarshal();
				EUMarshal sign_binary_marshal = new EUMarshal();
				EUMarshal count_marshal = new EUMarshal(EUMarshal.INT_SIZE);

				// Only one of the two input forms is marshalled; the unused one stays a default
				// EUMarshal, whose DataPtr and DataLength are what the library receives for that
				// slot.
				if (signString != null) sign_string_marshal = new EUMarshal(signString, true);
				else if (signBinary != null) sign_binary_marshal = new EUMarshal(signBinary);

				int result = (int)EUGetSignsCount(
					sign_string_marshal.DataPtr,
					sign_binary_marshal.DataPtr, sign_binary_marshal.DataLength,
					count_marshal.DataPtr);

				// On a nonzero result the count is left at 0 and the library code is passed back
				// unchanged.
				if (result != 0) { return result; }

				// The library writes the count into the INT_SIZE cell allocated above; it is read
				// only after a successful call.
				count = count_marshal.GetIntData(true);

			}
			catch (EUSignCPException ex)
			{
				// Errors raised while marshalling or reading results become status codes here, so
				// these helpers do not throw EUSignCPException to their callers.
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}


			return 0;
		}


		/// <summary>
		/// Fetches certificate details for the signer at signIndex and, optionally, that signer's
		/// certificate bytes. A caller asks for the certificate by passing a non-null certificate
		/// array of any length; it is then replaced with the bytes returned by the library. A null
		/// certificate means no certificate is requested.
		/// </summary>
		private static int GetSignerInfoInternal(
			int signIndex,
			string signString,
			byte[] signBinary,
			out EU_CERT_INFO_EX info,
			ref byte[] certificate)
		{
			// Declared outside the try so the finally block can release them even when an
			// exception occurs partway through.
			EUMarshal cert_info_marshal = null;
			EUMarshal certificate_data_marshal = null;

			info = new EU_CERT_INFO_EX();

			try
			{
				EUMarshal sign_string_marshal = new EUMarshal();
				EUMarshal sign_binary_marshal = new EUMarshal();

				// A single pointer-sized cell receives the address of the library's
				// certificate-info structure. It is zeroed first, so if the call fails before
				// storing a pointer, cleanup reads a zero pointer instead of leftover memory.
				cert_info_marshal = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
				Marshal.WriteIntPtr(cert_info_marshal.DataPtr, IntPtr.Zero);

				certificate_data_marshal = new EUMarshal();

				if (signString != null) sign_string_marshal = new EUMarshal(signString, true);
				else if (signBinary != null) sign_binary_marshal = new EUMarshal(signBinary);
				// Without a non-null certificate argument, the default EUMarshal's pointers are
				// passed, and no certificate data is collected afterwards.
				if (certificate != null) certificate_data_marshal = new EUMarshal(true, IntPtr.Zero);

				int result = (int)EUGetSignerInfo(
					new IntPtr(signIndex),
					sign_string_marshal.DataPtr,
					sign_binary_marshal.DataPtr, sign_binary_marshal.DataLength,
					cert_info_marshal.DataPtr,
					certificate_data_marshal.DataPtr, certificate_data_marshal.BinaryDataLengthPtr);

				if (result != 0) { return result; }

				// The structure is rebuilt from the pointer the library stored in the cell.
				info = new EU_CERT_INFO_EX(cert_info_marshal.GetPointerData(true));

				if (certificate != null)
				{
					certificate = certificate_data_marshal.GetBinaryData(true);
				}
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// This runs on success and on failure; cert_info_marshal may still be null if the
				// exception happened before it was created.
				FreeCertInfoInternalEx(cert_info_marshal, default);

				if (certificate_data_marshal != null)
				{
					certificate_data_marshal.FreeData();
				}
			}


			return 0;
		}
		
		/// <summary>
		/// Releases a time-info structure that the library allocated. The EUMarshal holds a cell
		/// containing the pointer, not the structure itself. A null marshal, or one with no
		/// allocated cell, is treated as nothing to free and returns 0.
		/// </summary>
		private static int FreeTimeInfoInternal(EUMarshal timeInfo)
		{
			if (timeInfo == null)
			{
				return 0;
			}

			try
			{
				if (timeInfo.DataPtr == IntPtr.Zero)
				{
					return 0;
				}

				// The stored pointer is read from the cell and handed to the library's own release
				// function.
				EUFreeTimeInfo(
					timeInfo.GetPointerData(false));
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}


			return 0;
		}
		
		/// <summary>
		/// Reads the time information for the signer at signIndex from a signature given as text or
		/// bytes. Its structure mirrors GetSignerInfoInternal, but there is no optional certificate
		/// output.
		/// </summary>
		private static int GetSignTimeInfoInternal(
			int signIndex,
			string signString,
			byte[] signBinary,
			out EU_TIME_INFO info)
		{
			EUMarshal time_info_marshal = null;

			info = new EU_TIME_INFO();
	
			try
			{
				EUMarshal sign_string_marshal = new EUMarshal();
				EUMarshal sign_binary_marshal = new EUMarshal();

				// As with the certificate-info cell, the cell is zeroed so FreeTimeInfoInternal
				// never reads uninitialised memory after a failed call.
				time_info_marshal = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
				Marshal.WriteIntPtr(time_info_marshal.DataPtr, IntPtr.Zero);
	
				if (signString != null) sign_string_marshal = new EUMarshal(signString, true);
				else if (signBinary != null) sign_binary_marshal = new EUMarshal(signBinary);

				int result = (int)EUGetSignTimeInfo(
					new IntPtr(signIndex),
					sign_string_marshal.DataPtr,
					sign_binary_marshal.DataPtr, sign_binary_marshal.DataLength,
					time_info_marshal.DataPtr);

				if (result != 0) { return result; }

				info = new EU_TIME_INFO(time_info_marshal.GetPointerData(true));
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// The cell is released whether the lookup succeeded or failed.
				FreeTimeInfoInternal(time_info_marshal);
			}


			return 0;
		}

		#endregion


		#region Verifying functions implemented in library (functions to work with files)

		/// <summary>
		/// File counterpart of GetSignsCountInternal. The library reads the signed file itself, so
		/// only its name is marshalled. fileNameWithSign has no null check here, and any exception
		/// from marshalling it is reported through the catch blocks as a status code.
		/// </summary>
		private static int GetFileSignsCountInternal(
			string fileNameWithSign,
			out int count)
		{
			count = 0;

			try
			{

				EUMarshal file_name_with_sign_marshal = new EUMarshal(fileNameWithSign, true);
	
				EUMarshal count_marshal = new EUMarshal(EUMarshal.INT_SIZE);

				int result = (int)EUGetFileSignsCount(
					file_name_with_sign_marshal.DataPtr,
					count_marshal.DataPtr);

				if (result != 0) { return result; }

				count = count_marshal.GetIntData(true);
				
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}


			return 0;
		}
	
		/// <summary>
		/// File counterpart of GetSignerInfoInternal, with the same rule that a non-null
		/// certificate argument requests the signer certificate.
		/// </summary>
		private static int GetFileSignerInfoInternal(
			int signIndex,
			string fileNameWithSign,
			out EU_CERT_INFO_EX info,
			ref byte[] certificate)
		{
			EUMarshal cert_info_marshal = null;
			EUMarshal certificate_data_marshal = null;

			info = new EU_CERT_INFO_EX();

			try
			{

				EUMarshal file_name_with_sign_marshal = new EUMarshal(fileNameWithSign, true);
	
				cert_info_marshal = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
				Marshal.WriteIntPtr(cert_info_marshal.DataPtr, IntPtr.Zero);

				// The default buffer is created first so the library call always has a valid
				// EUMarshal to read pointers from when no certificate was requested.
				certificate_data_marshal = new EUMarshal();

				if (certificate != null)
				{
					certificate_data_marshal = new EUMarshal(true, IntPtr.Zero);
				}

				int result = (int)EUGetFileSignerInfo(
					new IntPtr(signIndex),
					file_name_with_sign_marshal.DataPtr,
					cert_info_marshal.DataPtr,
					certificate_data_marshal.DataPtr, certificate_data_marshal.BinaryDataLengthPtr);
				if (result != 0) { return result; }

				info = new EU_CERT_INFO_EX(cert_info_marshal.GetPointerData(true));

				if (certificate != null)
				{
					certificate = certificate_data_marshal.GetBinaryData(true);
				}
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				FreeCertInfoInternalEx(cert_info_marshal, default);

				if (certificate_data_marshal != null)
				{
					certificate_data_marshal.FreeData();
				}
			}


			return 0;
		}
	
		/// <summary>
		/// File counterpart of GetSignTimeInfoInternal; the signer index selects which signature in
		/// the file is read.
		/// </summary>
		private static int GetFileSignTimeInfoInternal(
			int signIndex,
			string fileNameWithSign,
			out EU_TIME_INFO info)
		{
			EUMarshal time_info_marshal = null;

			info = new EU_TIME_INFO();
	
			try
			{
				EUMarshal file_name_with_sign_marshal = new EUMarshal(fileNameWithSign, true);
	
				time_info_marshal = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
				Marshal.WriteIntPtr(time_info_marshal.DataPtr, IntPtr.Zero);

				int result = (int)EUGetFileSignTimeInfo(
					new IntPtr(signIndex),
					file_name_with_sign_marshal.DataPtr,
					time_info_marshal.DataPtr);

				if (result != 0) { return result; }

				info = new EU_TIME_INFO(time_info_marshal.GetPointerData(true));
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				FreeTimeInfoInternal(time_info_marshal);
			}


			return 0;
		}

		#endregion


		#region Advanced functions

		/// <summary>
		/// Signs data given as text or bytes. The output form is chosen by which ref argument is
		/// non-null: a non-null signString requests a text signature, otherwise a non-null
		/// signBinary requests bytes. If both are null, the call may still succeed, but neither
		/// argument is changed.
		/// </summary>
		private static int SignDataInternal(
			string dataString,
			byte[] dataBinary,
			ref string signString,
			ref byte[] signBinary)
		{
			EUMarshal sign_string_marshal = null;
			EUMarshal sign_binary_marshal = null;

			try
			{
				EUMarshal data_string_marshal = new EUMarshal();

				sign_string_marshal = new EUMarshal();
				sign_binary_marshal = new EUMarshal();
	
				// Both input forms share data_string_marshal, because the library takes one
				// pointer and length pair for the data.
				if (dataString != null) data_string_marshal = new EUMarshal(dataString, false);
				else if (dataBinary != null) data_string_marshal = new EUMarshal(dataBinary);

				// The output buffers start empty; the library fills DataPtr and, for the binary
				// form, writes the length through BinaryDataLengthPtr.
				if (signString != null) sign_string_marshal = new EUMarshal(false, IntPtr.Zero);
				else if (signBinary != null) sign_binary_marshal = new EUMarshal(true, IntPtr.Zero);

				int result = (int)EUSignData(
					data_string_marshal.DataPtr, data_string_marshal.DataLength,
					sign_string_marshal.DataPtr,
					sign_binary_marshal.DataPtr, sign_binary_marshal.BinaryDataLengthPtr);

				if (result != 0) { return result; }

				// The same non-null test used to choose the output buffer decides which ref
				// argument gets the result.
				if (signString != null)
				{
					signString = sign_string_marshal.GetStringData(true, true);
				}
				else if (signBinary != null)
				{
					signBinary = sign_binary_marshal.GetBinaryData(true);
				}
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// Both output buffers are freed regardless of outcome; the unused one is still a
				// default EUMarshal.
				if (sign_string_marshal != null)
				{
					sign_string_marshal.FreeData();
				}
				if (sign_binary_marshal != null)
				{
					sign_binary_marshal.FreeData();
				}
			}


			return 0;
		}

		/// <summary>
		/// Verifies a detached signature against the data it covers, with each given as text or
		/// bytes, and returns the signer details in signInfo.
		/// </summary>
		private static int VerifyDataInternal(
			string dataString,
			byte[] dataBinary,
			string signString,
			byte[] signBinary,
			out EU_SIGN_INFO signInfo)
		{
			EUMarshal data_string_marshal = null;
			EUMarshal sign_info_ptr_marshal = null;

			// signInfo is marked unfilled with a zero intSignInfo before any work, so a failing
			// call returns a recognisably empty structure.
			signInfo = new EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;
	
			try
			{
				data_string_marshal = new EUMarshal();

				EUMarshal sign_string_marshal = new EUMarshal();
				EUMarshal sign_binary_marshal = new EUMarshal();
				// The sign-info buffer is EU_SIGN_INFO_SIZE bytes, and its first 32 bits are
				// cleared before the library writes into it.
				sign_info_ptr_marshal = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

				Marshal.WriteInt32(sign_info_ptr_marshal.DataPtr, 0);

				if (dataString != null) data_string_marshal = new EUMarshal(dataString, false);
				else if (dataBinary != null) data_string_marshal = new EUMarshal(dataBinary);

				if (signString != null) sign_string_marshal = new EUMarshal(signString, true);
				else if (signBinary != null) sign_binary_marshal = new EUMarshal(signBinary);

				int result = (int)EUVerifyData(
					data_string_marshal.DataPtr, data_string_marshal.DataLength,
					sign_string_marshal.DataPtr,
					sign_binary_marshal.DataPtr, sign_binary_marshal.DataLength,
					sign_info_ptr_marshal.DataPtr);

				if (result != 0) { return result; }

				signInfo = new EU_SIGN_INFO(sign_info_ptr_marshal);

				// When the result reports a signInfoPtr, the local reference is dropped, so the
				// finally block skips FreeSignInfoInternal and the data stays available through
				// signInfo. Otherwise the buffer is freed here.
				if (signInfo.signInfoPtr != null)
				{
					sign_info_ptr_marshal = null;
				}
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// Here the input data buffer is also freed, in addition to the sign-info buffer.
				if (data_string_marshal != null)
				{
					data_string_marshal.FreeData();
				}
				if (sign_info_ptr_marshal != null)
				{
					FreeSignInfoInternal(sign_info_ptr_marshal, IntPtr.Zero);
				}
			}


			return 0;
		}
	
		/// <summary>
		/// Like VerifyDataInternal, but it checks the signature at signIndex at the time given by
		/// onTimeString, with the offline and noCRL switches passed to the library as 1 or 0. A
		/// null onTimeString leaves the time buffer at its default, and the library receives that
		/// buffer's DataPtr.
		/// </summary>
		private static int VerifyDataOnTimeExInternal(
			string dataString,
			byte[] dataBinary,
			int signIndex,
			string signString,
			byte[] signBinary,
			string onTimeString,
			bool offline,
			bool noCRL,
			out EU_SIGN_INFO signInfo)
		{
			SYSTEMTIME sistemTime = new SYSTEMTIME();
			EUMarshal sign_info_ptr_marshal = null;

			signInfo = new EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;
	
			// The time string is parsed before any buffer is allocated, so an unparseable time
			// returns 2 without calling the library or needing cleanup.
			if (onTimeString != null)
			{
				if (!EUMarshal.StringToSystemTime(
					onTimeString,
					out sistemTime))
				{
					return 2;
				}
			}

			try
			{
				EUMarshal data_string_marshal = new EUMarshal();
				EUMarshal sign_string_marshal = new EUMarshal();
				EUMarshal sign_binary_marshal = new EUMarshal();
				EUMarshal sistem_time_marshal = new EUMarshal();
				sign_info_ptr_marshal = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

				Marshal.WriteInt32(sign_info_ptr_marshal.DataPtr, 0);

				if (dataString != null) data_string_marshal = new EUMarshal(dataString, false);
				else if (dataBinary != null) data_string_marshal = new EUMarshal(dataBinary);
				if (signString != null) sign_string_marshal = new EUMarshal(signString, true);
				else if (signBinary != null) sign_binary_marshal = new EUMarshal(signBinary);
				// The time buffer is built only from a successfully parsed SYSTEMTIME; the earlier
				// check guarantees that when onTimeString is non-null.
				if (onTimeString != null)
				sistem_time_marshal = new EUMarshal(sistemTime);

				int result = (int)EUVerifyDataOnTimeEx(
					data_string_marshal.DataPtr, data_string_marshal.DataLength,
					new IntPtr(signIndex),
					sign_string_marshal.DataPtr,
					sign_binary_marshal.DataPtr, sign_binary_marshal.DataLength,
					sistem_time_marshal.DataPtr,
					offline ? 1 : 0, noCRL ? 1 : 0,
					sign_info_ptr_marshal.DataPtr);

				if (result != 0) { return result; }

				// Ownership of the sign-info buffer follows the same rule as in
				// VerifyDataInternal.
				signInfo = new EU_SIGN_INFO(sign_info_ptr_marshal);
				if (signInfo.signInfoPtr != null)
				{
					sign_info_ptr_marshal = null;
				}
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (sign_info_ptr_marshal != null)
				{
					FreeSignInfoInternal(sign_info_ptr_marshal, IntPtr.Zero);
				}
			}


			return 0;
		}
		#endregion


		#region Advanced functions (long processing)

		/// <summary>
		/// Passes one more chunk of data to a signing operation that spans several calls. No result
		/// is returned here; the signature is produced by SignDataEndInternal. If both arguments
		/// are null, a default buffer is passed.
		/// </summary>
		private static int SignDataContinueInternal(string dataString, byte[] dataBinary)
		{
			try
			{

				EUMarshal data_marshal = new EUMarshal();

				if (dataString != null)
				{
					data_marshal = new EUMarshal(dataString, false);
				}
				else if (dataBinary != null)
				{
					data_marshal = new EUMarshal(dataBinary);
				}
	
				int result = (int)EUSignDataContinue(
					data_marshal.DataPtr,
					data_marshal.DataLength);

				if (result != 0) { return result; }
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}


			return 0;
		}

		/// <summary>
		/// Ends a multi-call signing operation and returns the signature. It takes no data, so what
		/// it signs comes from earlier calls into the library. The output form follows the same
		/// non-null rule as SignDataInternal.
		/// </summary>
		private static int SignDataEndInternal(
			ref string signString,
			ref byte[] signBinary)
		{
			EUMarshal sign_string_marshal = null;
			EUMarshal sign_binary_marshal = null;

			try
			{
				sign_string_marshal = new EUMarshal();
				sign_binary_marshal = new EUMarshal();

				if (signString != null) sign_string_marshal = new EUMarshal(false, IntPtr.Zero);
				else if (signBinary != null) sign_binary_marshal = new EUMarshal(true, IntPtr.Zero);

				int result = (int)EUSignDataEnd(
					sign_string_marshal.DataPtr,
					sign_binary_marshal.DataPtr, sign_binary_marshal.BinaryDataLengthPtr);

				if (result != 0) { return result; }

				if (signString != null)
				{
					signString = sign_string_marshal.GetStringData(true, true);
				}
				else if (signBinary != null)
				{
					signBinary = sign_binary_marshal.GetBinaryData(true);
				}
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (sign_string_marshal != null)
				{
					sign_string_marshal.FreeData();
				}
				if (sign_binary_marshal != null)
				{
					sign_binary_marshal.FreeData();
				}
			}


			return 0;
		}

		/// <summary>
		/// Starts a multi-call verification by passing the signature, as text or bytes, to the
		/// library. The data is supplied afterwards through VerifyDataContinueInternal, and the
		/// result is collected by VerifyDataEndInternal.
		/// </summary>
		private static int VerifyDataBeginInternal(
			string signString,
			byte[] signBinary)
		{
			try
			{

				EUMarshal sign_string_marshal = new EUMarshal();
				EUMarshal sign_binary_marshal = new EUMarshal();

				if (signString != null) sign_string_marshal = new EUMarshal(signString, true);
				else if (signBinary != null) sign_binary_marshal = new EUMarshal(signBinary);

				int result = (int)EUVerifyDataBegin(
					sign_string_marshal.DataPtr,
					sign_binary_marshal.DataPtr, sign_binary_marshal.DataLength);

				if (result != 0) { return result; }
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}


			return 0;
		}

		/// <summary>
		/// Timed variant of VerifyDataBeginInternal that selects the signature by signIndex. It
		/// returns 2, without calling the library, when onTimeString is present but cannot be
		/// parsed.
		/// </summary>
		private static int VerifyDataOnTimeBeginExInternal(
			int signIndex,
			string signString,
			byte[] signBinary,
			string onTimeString,
			bool offline,
			bool noCRL)
		{
			SYSTEMTIME systemTime = new SYSTEMTIME();

			if (onTimeString != null)
			{
				if (!EUMarshal.StringToSystemTime(
					onTimeString,
					out systemTime))
				{
					return 2;
				}
			}
	
			try
			{

				EUMarshal sign_string_marshal = new EUMarshal();
				EUMarshal sign_binary_marshal = new EUMarshal();
				EUMarshal system_time_marshal = new EUMarshal();

				if (signString != null) sign_string_marshal = new EUMarshal(signString, true);
				else if (signBinary != null) sign_binary_marshal = new EUMarshal(signBinary);
				// With onTimeString null, the default time buffer's DataPtr is passed instead of a
				// parsed time.
				if (onTimeString != null) system_time_marshal = new EUMarshal(systemTime);

				int result = (int)EUVerifyDataOnTimeBeginEx(
					new IntPtr(signIndex),
					sign_string_marshal.DataPtr,
					sign_binary_marshal.DataPtr, sign_binary_marshal.DataLength,
					system_time_marshal.DataPtr,
					offline ? 1 : 0, noCRL ? 1 : 0);

				if (result != 0) { return result; }
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}


			return 0;
		}

		/// <summary>
		/// Passes one more chunk of data to a verification started by one of the Begin helpers.
		/// </summary>
		private static int VerifyDataContinueInternal(
			string dataString,
			byte[] dataBinary)
		{
			try
			{

				EUMarshal data_marshal = new EUMarshal();

				if (dataString != null)
				{
					data_marshal = new EUMarshal(dataString, false);
				}
				else if (dataBinary != null)
				{
					data_marshal = new EUMarshal(dataBinary);
				}
				
				int result = (int)EUVerifyDataContinue(
					data_marshal.DataPtr,
					data_marshal.DataLength);

				if (result != 0) { return result; }
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}


			return 0;
		}

		/// <summary>
		/// Ends a multi-call verification and returns the signer details. It uses the same
		/// sign-info buffer setup and ownership rule as VerifyDataInternal.
		/// </summary>
		private static int VerifyDataEndInternal(
			out EU_SIGN_INFO signInfo)
		{
			EUMarshal sign_info_ptr_marshal = null;

			signInfo = new EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;
	
			try
			{

				sign_info_ptr_marshal = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

				Marshal.WriteInt32(sign_info_ptr_marshal.DataPtr, 0);
	
				int result = (int)EUVerifyDataEnd(
					sign_info_ptr_marshal.DataPtr);

				if (result != 0) { return result; }

				signInfo = new EU_SIGN_INFO(sign_info_ptr_marshal);
				if (signInfo.signInfoPtr != null)
				{
					sign_info_ptr_marshal = null;
				}
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (sign_info_ptr_marshal != null)
				{
					FreeSignInfoInternal(sign_info_ptr_marshal, IntPtr.Zero);
				}
			}


			return 0;
		}
		#endregion


		#region File methods
	
		/// <summary>
		/// Signs the file named fileName and writes the signature to fileNameWithSign; externalSign
		/// is sent to the library as 1 or 0. All file input and output happens inside the library.
		/// </summary>
		private static int SignFileInternal(
			string fileName,
			string fileNameWithSign,
			bool externalSign)
		{
			try
			{

				EUMarshal file_name_marshal = new EUMarshal(fileName, true);
				EUMarshal file_name_with_sign_marshal = new EUMarshal(fileNameWithSign, true);

				int result = (int)EUSignFile(
					file_name_marshal.DataPtr,
					file_name_with_sign_marshal.DataPtr,
					externalSign ? 1 : 0);

				if (result != 0) { return result; }
				
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}


			return 0;
		}
	
		/// <summary>
		/// Verifies the signature in fileNameWithSign; fileName names the data file passed
		/// alongside it. Signer details are returned in signInfo, following the same sign-info
		/// ownership rule as VerifyDataInternal.
		/// </summary>
		private static int VerifyFileInternal(
			string fileNameWithSign, 
			string fileName,
			out EU_SIGN_INFO signInfo)
		{
			EUMarshal sign_info_ptr_marshal = null;

			signInfo = new EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;
	
			try
			{

				EUMarshal file_name_with_sign_marshal = new EUMarshal(fileNameWithSign, true);
				EUMarshal file_name_marshal = new EUMarshal(fileName, true);

				sign_info_ptr_marshal = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

				Marshal.WriteInt32(sign_info_ptr_marshal.DataPtr, 0);
	
				int result = (int)EUVerifyFile(
					file_name_with_sign_marshal.DataPtr,
					file_name_marshal.DataPtr,
					sign_info_ptr_marshal.DataPtr);

				if (result != 0) { return result; }

				signInfo = new EU_SIGN_INFO(sign_info_ptr_marshal);

				if (signInfo.signInfoPtr != null)
				{
					sign_info_ptr_marshal = null;
				}
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (sign_info_ptr_marshal != null)
				{
					FreeSignInfoInternal(sign_info_ptr_marshal, IntPtr.Zero);
				}
			}


			return 0;
		}
	
		/// <summary>
		/// Timed, index-selecting counterpart of VerifyFileInternal. An unparseable onTimeString
		/// returns 2 before any buffer is allocated.
		/// </summary>
		private static int VerifyFileOnTimeExInternal(
			int signIndex,
			string fileNameWithSign,
			string fileName,
			string onTimeString,
			bool offline,
			bool noCRL,
			out EU_SIGN_INFO signInfo)
		{
			SYSTEMTIME systemTime = new SYSTEMTIME();
			EUMarshal sign_info_ptr_marshal = null;

			signInfo = new EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;

			if (onTimeString != null)
			{
				if (!EUMarshal.StringToSystemTime(
					onTimeString,
					out systemTime))
				{
					return 2;
				}
			}

			try
			{

				EUMarshal file_name_with_sign_marshal = new EUMarshal(fileNameWithSign, true);
				EUMarshal file_name_marshal = new EUMarshal(fileName, true);
				EUMarshal system_time_marshal = new EUMarshal();

				sign_info_ptr_marshal = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

				Marshal.WriteInt32(sign_info_ptr_marshal.DataPtr, 0);

				// The time buffer is replaced only when a time was supplied and parsed above.
				if (onTimeString != null) system_time_marshal = new EUMarshal(systemTime);

				int result = (int)EUVerifyFileOnTimeEx(
					new IntPtr(signIndex),
					file_name_with_sign_marshal.DataPtr,
					file_name_marshal.DataPtr,
					system_time_marshal.DataPtr,
					offline ? 1 : 0, noCRL ? 1 : 0,
					sign_info_ptr_marshal.DataPtr);

				if (result != 0) { return result; }

				signInfo = new EU_SIGN_INFO(sign_info_ptr_marshal);

				if (signInfo.signInfoPtr != null)
				{
					sign_info_ptr_marshal = null;
				}
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (sign_info_ptr_marshal != null)
				{
					FreeSignInfoInternal(sign_info_ptr_marshal, IntPtr.Zero);
				}
			}


			return 0;
		}
#endregion

#region Functions implemented in library

		/// <summary>
		/// Signs data into a single signed-data result, with appendCert sent to the library as 1 or
		/// 0. Input and output forms follow the same non-null rules as SignDataInternal.
		/// </summary>
		private static int SignDataInternalInternal(
			bool appendCert,
			string dataString,
			byte[] dataBinary,
			ref string signedDataString,
			ref byte[] signedDataBinary)
		{
			EUMarshal signed_data_string_marshal = null;
			EUMarshal signed_data_binary_marshal = null;

			try
			{
				EUMarshal data_string_marshal = new EUMarshal();

				signed_data_string_marshal = new EUMarshal();
				signed_data_binary_marshal = new EUMarshal();

				if (dataString != null) data_string_marshal = new EUMarshal(dataString, false);
				else if (dataBinary != null) data_string_marshal = new EUMarshal(dataBinary);

				// Passing a non-null placeholder in either ref argument is the only way to receive
				// output; the string form is checked first.
				if (signedDataString != null) signed_data_string_marshal = new EUMarshal(false, IntPtr.Zero);
				else if (signedDataBinary != null) signed_data_binary_marshal = new EUMarshal(true, IntPtr.Zero);

				int result = (int)EUSignDataInternal(
					appendCert ? 1 : 0,
					data_string_marshal.DataPtr, data_string_marshal.DataLength,
					signed_data_string_marshal.DataPtr,
					signed_data_binary_marshal.DataPtr, signed_data_binary_marshal.BinaryDataLengthPtr);

				if (result != 0) { return result; }

				if (signedDataString != null)
				{
					signedDataString = signed_data_string_marshal.GetStringData(true, true);
				}
				else if (signedDataBinary != null)
				{
					signedDataBinary = signed_data_binary_marshal.GetBinaryData(true);
				}
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (signed_data_string_marshal != null)
				{
					signed_data_string_marshal.FreeData();
				}
				if (signed_data_binary_marshal != null)
				{
					signed_data_binary_marshal.FreeData();
				}
			}


			return 0;
		}

		/// <summary>
		/// Verifies signed data given as text or bytes, and returns both the data recovered by the
		/// library and the signer details. The data buffer is always created, so data is set on
		/// every successful call. On any failure, data stays null.
		/// </summary>
		private static int VerifyDataInternalInternal(
			string signedDataString,
			byte[] signedDataBinary,
			out byte[] data,
			out EU_SIGN_INFO signInfo)
		{
			EUMarshal signed_data_string_marshal = null;
			EUMarshal signed_data_binary_marshal = null;
			EUMarshal data_marshal = null;
			EUMarshal sign_info_ptr_marshal = null;

			data = null;
			signInfo = new EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;
	
			try
			{
				signed_data_string_marshal = new EUMarshal();
				signed_data_binary_marshal = new EUMarshal();
				// The recovered data always comes back as bytes, whichever input form was used.
				data_marshal = new EUMarshal(true, IntPtr.Zero);
				sign_info_ptr_marshal = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

				Marshal.WriteInt32(sign_info_ptr_marshal.DataPtr, 0);

				if (signedDataString != null) signed_data_string_marshal = new EUMarshal(signedDataString, true);
				else if (signedDataBinary != null) signed_data_binary_marshal = new EUMarshal(signedDataBinary);

				int result = (int)EUVerifyDataInternal(
					signed_data_string_marshal.DataPtr,
					signed_data_binary_marshal.DataPtr, signed_data_binary_marshal.DataLength,
					data_marshal.DataPtr, data_marshal.BinaryDataLengthPtr,
					sign_info_ptr_marshal.DataPtr);


				if (result != 0) { return result; }

				signInfo = new EU_SIGN_INFO(sign_info_ptr_marshal);

				if (signInfo.signInfoPtr != null)
				{
					sign_info_ptr_marshal = null;
				}


				// The data is read only after the sign-info ownership decision, and the data
				// buffer itself is freed in the finally block.
				data = data_marshal.GetBinaryData(true);
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// All four buffers are freed on every path; the sign-info buffer is skipped only
				// when signInfo has taken it over.
				if (signed_data_string_marshal != null)
				{
					signed_data_string_marshal.FreeData();
				}
				if (signed_data_binary_marshal != null)
				{
					signed_data_binary_marshal.FreeData();
				}
				if (sign_info_ptr_marshal != null)
				{
					FreeSignInfoInternal(sign_info_ptr_marshal, IntPtr.Zero);
				}
				if (data_marshal != null)
				{
					data_marshal.FreeData();
				}
			}


			return 0;
		}
	
		/// <summary>
		/// Timed, index-selecting counterpart of VerifyDataInternalInternal. An unparseable
		/// onTimeString returns 2 with data still null and signInfo unfilled.
		/// </summary>
		private static int VerifyDataInternalOnTimeExInternal(
			int signIndex,
			string signedDataString,
			byte[] signedDataBinary,
			string onTimeString,
			bool offline,
			bool noCRL,
			out byte[] data,
			out EU_SIGN_INFO signInfo)
		{
			SYSTEMTIME systemTime = new SYSTEMTIME();
			EUMarshal data_marshal = null;
			EUMarshal sign_info_ptr_marshal = null;

			data = null;
			signInfo = new EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;
	
			if (onTimeString != null)
			{
				if (!EUMarshal.StringToSystemTime(
					onTimeString,
					out systemTime))
				{
					return 2;
				}
			}

			try
			{
				EUMarshal signed_data_string_marshal = new EUMarshal();
				EUMarshal signed_data_binary_marshal = new EUMarshal();
				EUMarshal system_time_marshal = new EUMarshal();
				data_marshal = new EUMarshal(true, IntPtr.Zero);
				sign_info_ptr_marshal = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

				Marshal.WriteInt32(sign_info_ptr_marshal.DataPtr, 0);

				if (signedDataString != null) signed_data_string_marshal = new EUMarshal(signedDataString, true);
				else if (signedDataBinary != null) signed_data_binary_marshal = new EUMarshal(signedDataBinary);
				if (onTimeString != null)
				system_time_marshal = new EUMarshal(systemTime);

				int result = (int)EUVerifyDataInternalOnTimeEx(
					new IntPtr(signIndex),
					signed_data_string_marshal.DataPtr,
					signed_data_binary_marshal.DataPtr, signed_data_binary_marshal.DataLength,
					system_time_marshal.DataPtr,
					offline ? 1 : 0, noCRL ? 1 : 0,
					data_marshal.DataPtr, data_marshal.BinaryDataLengthPtr,
					sign_info_ptr_marshal.DataPtr);

				if (result != 0) { return result; }

				signInfo = new EU_SIGN_INFO(sign_info_ptr_marshal);

				if (signInfo.signInfoPtr != null)
				{
					sign_info_ptr_marshal = null;
				}

				// The recovered bytes are copied out before the finally block frees data_marshal.
				data = data_marshal.GetBinaryData(true);
							
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// Unlike VerifyDataInternalInternal, the input buffers are not freed here; only
				// the sign-info buffer (unless signInfo has taken it over) and the output data
				// buffer are released.
				if (sign_info_ptr_marshal != null)
				{
					FreeSignInfoInternal(sign_info_ptr_marshal, IntPtr.Zero);
				}
				if (data_marshal != null)
				{
					data_marshal.FreeData();
				}
			}


			return 0;
		}
#endregion

	}
}
