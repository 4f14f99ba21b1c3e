/*
 * These methods sit between managed callers and the native context-based signing, verification and
 * sender-info functions. Each one turns its inputs (Base64 strings, byte arrays or file names)
 * into EUMarshal native buffers, calls the matching native function, checks the returned code, and
 * copies results into its out or ref parameters. None of them lets an exception escape: an
 * EUSignCPException becomes its errorCode, any other exception becomes EU_ERROR_UNKNOWN, and
 * success returns EU_NO_ERROR. Native output buffers and returned info structures are released in
 * finally blocks with the same context handle that produced them, except sign-info buffers that
 * are handed over to the returned EU_SIGN_INFO.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.EUSignDroid
{
	public partial class IEUSignCP
	{
		/// <summary>
		/// Asks the native library whether the file at fileNameWithSign already holds a signature
		/// for this key context and algorithm. isAlreadySigned is set to false first, so it stays
		/// false on every failure path.
		/// </summary>
		private static int CtxIsFileAlreadySignedInternal(IntPtr privateKeyContext, int signAlgo, 
			String fileNameWithSign, out bool isAlreadySigned)
		{
			isAlreadySigned = false;

			try
			{ 
				int error;

				// File paths are marshalled with the true flag, as every file name in these
				// methods is; content passed as a string to the signing and verification calls
				// uses false instead.
				EUMarshal fileNameWithSignPointer = new EUMarshal(fileNameWithSign, true);
				// This INT_SIZE buffer receives the native flag. It is read back with GetBoolData
				// only after the call reports success.
				EUMarshal isAlreadySignedPointer = new EUMarshal(IEUSignCP.EUMarshal.INT_SIZE);

				// The algorithm code is cast to IntPtr to match the pointer-sized parameter of the
				// native binding.
				error = (int)EUCtxIsFileAlreadySigned(privateKeyContext, (IntPtr)signAlgo,
					fileNameWithSignPointer.DataPtr, isAlreadySignedPointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
					return error;

				isAlreadySigned = isAlreadySignedPointer.GetBoolData();
			}
			catch (EUSignCPException exc)
			{
				// The library's own error code carried by the exception is returned unchanged.
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				// Every other exception collapses to EU_ERROR_UNKNOWN, and its details are
				// discarded.
				return EU_ERROR_UNKNOWN;
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Adds a signature over the hash accumulated in hashContext to an existing signature and
		/// returns the combined signature bytes in sign. When previousSignString is non-null it is
		/// Base64-decoded and replaces previousSignBinary. appendCert is sent to the native call as
		/// 1 or 0.
		/// </summary>
		private static int CtxAppendSignHashInternal(IntPtr privateKeyContext, int signAlgo, IntPtr hashContext, 
			String previousSignString, byte[] previousSignBinary, bool appendCert, out byte[] sign)
		{
			// Declared outside the try block so that the finally block can free it on every exit
			// path.
			EUMarshal signPointer = null;
			sign = null;

			try
			{
				int error;

				if (previousSignString != null)
				{
					// The decoded bytes overwrite the previousSignBinary parameter, so a byte
					// array passed alongside a non-null string is ignored. A decode failure
					// returns its code before any native buffer is allocated.
					error = IEUSignCP.BASE64Decode(previousSignString, out previousSignBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				EUMarshal previousSignPointer = new EUMarshal(previousSignBinary);

				// This output buffer is tied to privateKeyContext. The native call writes the
				// result pointer through DataPtr and the byte count through BinaryDataLengthPtr.
				signPointer = new EUMarshal(true, privateKeyContext);

				error = (int)EUCtxAppendSignHash(privateKeyContext, (IntPtr)signAlgo, hashContext,
					previousSignPointer.DataPtr, previousSignPointer.DataLength, (appendCert ? 1 : 0), 
					signPointer.DataPtr, signPointer.BinaryDataLengthPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				// The result is copied into a managed array here, before the finally block frees
				// the native buffer.
				sign = signPointer.GetBinaryData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// The null check covers early returns and exceptions that happen before the output
				// buffer is created.
				if (signPointer != null)
				{
					signPointer.FreeData();
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Works like CtxAppendSignHashInternal, but the hash is supplied directly as a value
		/// rather than through a hash context. The hash is decoded before the previous signature,
		/// so a bad hash string returns without the signature string ever being examined.
		/// </summary>
		private static int CtxAppendSignHashValueInternal(IntPtr privateKeyContext, int signAlgo, 
			String hashString, byte[] hashBinary, String prevSignString, byte[] prevSignBinary, 
			bool appendCert, out byte[] sign)
		{
			EUMarshal signPointer = null;
			sign = null;

			try
			{
				int error;

				if (hashString != null)
				{
					error = IEUSignCP.BASE64Decode(hashString, out hashBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				if (prevSignString != null)
				{
					error = IEUSignCP.BASE64Decode(prevSignString, out prevSignBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				// Both inputs are wrapped only after the decoding steps, so each EUMarshal sees
				// the final bytes whether they came from a string or from an array.
				EUMarshal hashPointer = new EUMarshal(hashBinary);
				EUMarshal previousSignPointer = new EUMarshal(prevSignBinary);

				signPointer = new EUMarshal(true, privateKeyContext);

				error = (int)EUCtxAppendSignHashValue(privateKeyContext, (IntPtr)signAlgo, 
					hashPointer.DataPtr, hashPointer.DataLength,
					previousSignPointer.DataPtr, previousSignPointer.DataLength, (appendCert ? 1 : 0),
					signPointer.DataPtr, signPointer.BinaryDataLengthPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				sign = signPointer.GetBinaryData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (signPointer != null)
				{
					signPointer.FreeData();
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Signs raw content and appends the new signature to the previous one. Unlike the hash and
		/// signature inputs, dataString is not Base64-decoded: it is marshalled as a string with
		/// flag false and takes priority over dataBinary. When both are null, the empty default
		/// EUMarshal is passed.
		/// </summary>
		private static int CtxAppendSignInternal(IntPtr privateKeyContext, int signAlgo,
			String dataString, byte[] dataBinary, String prevSignString, byte[] prevSignBinary,
			bool appendCert, out byte[] sign)
		{
			EUMarshal signPointer = null;
			sign = null;

			try
			{
				int error;

				if (prevSignString != null)
				{
					error = IEUSignCP.BASE64Decode(prevSignString, out prevSignBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				// This default ensures the native call always receives a DataPtr and DataLength,
				// even when the caller supplies no data.
				EUMarshal dataPointer = new EUMarshal();
				EUMarshal previousSignPointer = new EUMarshal(prevSignBinary);

				// The output buffer is allocated before the data is chosen. That order does not
				// matter for cleanup, because the finally block frees it in either case.
				signPointer = new EUMarshal(true, privateKeyContext);

				if (dataString != null)
				{
					dataPointer = new EUMarshal(dataString, false);
				}
				else if (dataBinary != null)
				{
					dataPointer = new EUMarshal(dataBinary);
				}

				error = (int)EUCtxAppendSign(privateKeyContext, (IntPtr)signAlgo, 
					dataPointer.DataPtr, dataPointer.DataLength,
					previousSignPointer.DataPtr, previousSignPointer.DataLength, (appendCert ? 1 : 0),
					signPointer.DataPtr, signPointer.BinaryDataLengthPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				sign = signPointer.GetBinaryData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (signPointer != null)
				{
					signPointer.FreeData();
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// File-based counterpart of CtxAppendSignInternal. The native call reads the data file and
		/// the file holding the previous signature, then writes the result to fileNameWithSign.
		/// Nothing comes back in memory, so no output buffer or finally block is needed.
		/// </summary>
		private static int CtxAppendSignFileInternal(IntPtr privateKeyContext, int signAlgo,
			String fileName, String fileNameWithPrevSign, bool appendCert, String fileNameWithSign)
		{
			try
			{ 
				int error;

				// fileName is optional. When it is null, this empty marshal is what the native
				// call receives.
				EUMarshal fileNamePointer = new EUMarshal();
				EUMarshal fileNameWithPrevSignPointer = new EUMarshal(fileNameWithPrevSign, true);
				EUMarshal fileNameWithSignPointer = new EUMarshal(fileNameWithSign, true);

				if (fileName != null)
				{
					fileNamePointer = new EUMarshal(fileName, true);
				}

				error = (int)EUCtxAppendSignFile(privateKeyContext, (IntPtr)signAlgo, 
					fileNamePointer.DataPtr, fileNameWithPrevSignPointer.DataPtr,
					(appendCert ? 1 : 0), fileNameWithSignPointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Builds a signature container for the given data and certificate without signing
		/// anything, using a general context rather than a private-key context. Data selection
		/// follows the same string-first rule as CtxAppendSignInternal, and the certificate bytes
		/// are wrapped directly.
		/// </summary>
		private static int CtxCreateEmptySignInternal(IntPtr context, int signAlgo,
			String dataString, byte[] dataBinary, byte[] certificate, out byte[] sign)
		{
			EUMarshal signPointer = null;
			sign = null;

			try
			{
				int error;

				EUMarshal dataPointer = new EUMarshal();
				EUMarshal certificatePointer = new EUMarshal(certificate);

				signPointer = new EUMarshal(true, context);

				if (dataString != null)
				{
					dataPointer = new EUMarshal(dataString, false);
				}
				else if (dataBinary != null)
				{
					dataPointer = new EUMarshal(dataBinary);
				}

				error = (int)EUCtxCreateEmptySign(context, (IntPtr)signAlgo, 
					dataPointer.DataPtr, dataPointer.DataLength,
					certificatePointer.DataPtr, certificatePointer.DataLength,
					signPointer.DataPtr, signPointer.BinaryDataLengthPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				sign = signPointer.GetBinaryData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (signPointer != null)
				{
					signPointer.FreeData();
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Produces a signer structure from a hash value with the key in privateKeyContext and
		/// returns it in signer. A non-null hashString is Base64-decoded and replaces hashBinary
		/// before it is marshalled.
		/// </summary>
		private static int CtxCreateSignerInternal(IntPtr privateKeyContext, int signAlgo, 
			String hashString, byte[] hashBinary, out byte[] signer)
		{
			EUMarshal signerPointer = null;
			signer = null;

			try
			{
				int error;

				if (hashString != null)
				{
					error = IEUSignCP.BASE64Decode(hashString, out hashBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				EUMarshal hashPointer = new EUMarshal(hashBinary);

				signerPointer = new EUMarshal(true, privateKeyContext);

				error = (int)EUCtxCreateSigner(privateKeyContext, (IntPtr)signAlgo, 
					hashPointer.DataPtr, hashPointer.DataLength,
					signerPointer.DataPtr, signerPointer.BinaryDataLengthPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				signer = signerPointer.GetBinaryData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (signerPointer != null)
				{
					signerPointer.FreeData();
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Adds an existing signer to a previous signature and returns the combined result in sign.
		/// Both signerString and prevSignString, when non-null, are Base64-decoded over their
		/// binary counterparts, in that order. The certificate is optional.
		/// </summary>
		private static int CtxAppendSignerInternal(IntPtr context, int signAlgo, 
			String signerString, byte[] signerBinary, byte[] certificate,
			String prevSignString, byte[] prevSignBinary, out byte[] sign)
		{
			EUMarshal signPointer = null;
			sign = null;

			try
			{
				int error;

				if (signerString != null)
				{
					error = IEUSignCP.BASE64Decode(signerString, out signerBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				if (prevSignString != null)
				{
					error = IEUSignCP.BASE64Decode(prevSignString, out prevSignBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				EUMarshal signerPointer = new EUMarshal(signerBinary);
				EUMarshal prevSignPointer = new EUMarshal(prevSignBinary);
				// With no certificate, this empty marshal supplies the pointer and length
				// arguments.
				EUMarshal certPointer = new EUMarshal();

				if (certificate != null)
				{
					certPointer = new EUMarshal(certificate);
				}

				signPointer = new EUMarshal(true, context);

				error = (int)EUCtxAppendSigner(context, (IntPtr)signAlgo, 
					signerPointer.DataPtr, signerPointer.DataLength,
					certPointer.DataPtr, certPointer.DataLength,
					prevSignPointer.DataPtr, prevSignPointer.DataLength,
					signPointer.DataPtr, signPointer.BinaryDataLengthPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				sign = signPointer.GetBinaryData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (signPointer != null)
				{
					signPointer.FreeData();
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Counts the signatures in a signature block. count starts at 0 and is overwritten only
		/// after a successful call.
		/// </summary>
		private static int CtxGetSignsCountInternal(IntPtr context, 
			String signString, byte[] signBinary, out int count)
		{
			count = 0;

			try
			{ 
				int error;

				if (signString != null)
				{
					error = IEUSignCP.BASE64Decode(signString, out signBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				EUMarshal signPointer = new EUMarshal(signBinary);
				// The native call writes an int here, which GetIntData reads back after success.
				EUMarshal countPointer = new EUMarshal(IEUSignCP.EUMarshal.INT_SIZE);

				error = (int)EUCtxGetSignsCount(context, 
					signPointer.DataPtr, signPointer.DataLength, countPointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				count = countPointer.GetIntData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// File counterpart of CtxGetSignsCountInternal: the native call reads the signature from
		/// fileNameWithSign, and count stays 0 on failure.
		/// </summary>
		private static int CtxGetFileSignsCountInternal(IntPtr context, 
			String fileNameWithSign, out int count)
		{
			count = 0;

			try
			{ 
				int error;

				EUMarshal fileNameWithSignPointer = new EUMarshal(fileNameWithSign, true);
				EUMarshal countPointer = new EUMarshal(IEUSignCP.EUMarshal.INT_SIZE);

				error = (int)EUCtxGetFileSignsCount(context, 
					fileNameWithSignPointer.DataPtr, countPointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
					return error;

				count = countPointer.GetIntData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Returns the certificate details and the certificate bytes for the signer at signIndex in
		/// a signature block. Both out parameters start empty, so a failed call leaves a default
		/// EU_CERT_INFO_EX and a null certificate.
		/// </summary>
		private static int CtxGetSignerInfoInternal(IntPtr context, int signIndex,
			String signString, byte[] signBinary,
			out EU_CERT_INFO_EX info, out byte[] certificate)
		{
			EUMarshal intInfoPointerPointer = null;
			EUMarshal certPointer = null;
			info = new IEUSignCP.EU_CERT_INFO_EX();
			certificate = null;

			try
			{
				int error;

				if (signString != null)
				{
					error = IEUSignCP.BASE64Decode(signString, out signBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				EUMarshal signPointer = new EUMarshal(signBinary);

				// This pointer-sized slot receives the address of a native certificate-info
				// structure. It is zeroed first so that it never holds leftover memory contents if
				// the native call does not write it.
				intInfoPointerPointer = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
				Marshal.WriteIntPtr(intInfoPointerPointer.DataPtr, IntPtr.Zero);
				certPointer = new EUMarshal(true, context);

				error = (int)EUCtxGetSignerInfo(context, (IntPtr)signIndex, 
					signPointer.DataPtr, signPointer.DataLength,
					intInfoPointerPointer.DataPtr, certPointer.DataPtr, certPointer.BinaryDataLengthPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				// info is built from the native structure while that structure is still allocated;
				// the finally block releases it afterwards with the same context.
				info = new IEUSignCP.EU_CERT_INFO_EX(intInfoPointerPointer.GetPointerData());
				certificate = certPointer.GetBinaryData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// This release runs on success and on failure alike, together with freeing the
				// certificate buffer.
				IEUSignCP.FreeCertInfoInternalEx(intInfoPointerPointer, context);
				if (certPointer != null)
				{
					certPointer.FreeData();
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// File counterpart of CtxGetSignerInfoInternal: it follows the same zeroed pointer slot,
		/// copy and release sequence, but reads the signature from fileNameWithSign.
		/// </summary>
		private static int CtxGetFileSignerInfoInternal(IntPtr context, int signIndex,
			String fileNameWithSign,
			out EU_CERT_INFO_EX info, out byte[] certificate)
		{
			EUMarshal intInfoPointerPointer = null;
			EUMarshal certPointer = null;
			info = new IEUSignCP.EU_CERT_INFO_EX();
			certificate = null;

			try
			{ 
				int error;

				EUMarshal fileNameWithSignPointer = new EUMarshal(fileNameWithSign, true);

				intInfoPointerPointer = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
				Marshal.WriteIntPtr(intInfoPointerPointer.DataPtr, IntPtr.Zero);
				certPointer = new EUMarshal(true, context);

				error = (int)EUCtxGetFileSignerInfo(context, (IntPtr)signIndex, 
					fileNameWithSignPointer.DataPtr, 
					intInfoPointerPointer.DataPtr, certPointer.DataPtr, certPointer.BinaryDataLengthPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				info = new IEUSignCP.EU_CERT_INFO_EX(intInfoPointerPointer.GetPointerData());
				certificate = certPointer.GetBinaryData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				IEUSignCP.FreeCertInfoInternalEx(intInfoPointerPointer, context);
				if (certPointer != null)
				{
					certPointer.FreeData();
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Asks whether the signed data block reports that it contains data. available starts false
		/// and is overwritten only after success. A non-null signedDataString is Base64-decoded
		/// over signedDataBinary first.
		/// </summary>
		private static int CtxIsDataInSignedDataAvailableInternal(IntPtr context,
			String signedDataString, byte[] signedDataBinary, out bool available)
		{
			available = false;

			try
			{ 
				int error;

				if (signedDataString != null)
				{
					error = IEUSignCP.BASE64Decode(signedDataString, out signedDataBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				EUMarshal availablePointer = new EUMarshal(IEUSignCP.EUMarshal.INT_SIZE);
				EUMarshal signedDataPointer = new EUMarshal(signedDataBinary);

				error = (int)EUCtxIsDataInSignedDataAvailable(context, signedDataPointer.DataPtr, 
					signedDataPointer.DataLength, availablePointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				available = availablePointer.GetBoolData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// File counterpart of CtxIsDataInSignedDataAvailableInternal: it reads from
		/// fileNameWithSignedData and returns false on any failure.
		/// </summary>
		private static int CtxIsDataInSignedFileAvailableInternal(IntPtr context,
			String fileNameWithSignedData, out bool available)
		{
			available = false;

			try
			{ 
				int error;

				EUMarshal fileNameWithSignedDataPointer = new EUMarshal(fileNameWithSignedData, true);
				EUMarshal availablePointer = new EUMarshal(IEUSignCP.EUMarshal.INT_SIZE);

				error = (int)EUCtxIsDataInSignedFileAvailable(context, 
					fileNameWithSignedDataPointer.DataPtr, availablePointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				available = availablePointer.GetBoolData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Extracts the data carried inside a signed block into a managed array. The native output
		/// buffer is freed in finally after the copy, and data stays null on failure.
		/// </summary>
		private static int CtxGetDataFromSignedDataInternal(IntPtr context,
			String signedDataString, byte[] signedDataBinary,
			out byte[] data)
		{
			EUMarshal dataPointer = null;
			data = null;

			try
			{
				int error;

				if (signedDataString != null)
				{
					error = IEUSignCP.BASE64Decode(signedDataString, out signedDataBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				EUMarshal signedDataPointer = new EUMarshal(signedDataBinary);

				dataPointer = new EUMarshal(true, context);

				error = (int)EUCtxGetDataFromSignedData(context, 
					signedDataPointer.DataPtr, signedDataPointer.DataLength,
					dataPointer.DataPtr, dataPointer.BinaryDataLengthPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				data = dataPointer.GetBinaryData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (dataPointer != null)
				{
					dataPointer.FreeData();
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Extracts the data from a signed file and writes it to fileName; no data is returned in
		/// memory.
		/// </summary>
		private static int CtxGetDataFromSignedFileInternal(IntPtr context,
			String fileNameWithSignedData, String fileName)
		{
			try
			{ 
				int error;

				EUMarshal fileNameWithSignedDataPointer = new EUMarshal(fileNameWithSignedData, true);
				EUMarshal fileNamePointer = new EUMarshal(fileName, true);

				error = (int)EUCtxGetDataFromSignedFile(context, 
					fileNameWithSignedDataPointer.DataPtr, fileNamePointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Verifies the signature at signIndex against the hash in hashContext and returns the
		/// result in signInfo. signInfo is preset as not filled with a zero internal pointer, so
		/// every failure path returns that empty value.
		/// </summary>
		private static int CtxVerifyHashInternal(IntPtr hashContext, int signIndex, 
			String signString, byte[] signBinary, out EU_SIGN_INFO signInfo)
		{
			EUMarshal intInfoPointer = null;
			signInfo = new IEUSignCP.EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;

			try
			{ 
				int error;

				if (signString != null)
				{
					error = IEUSignCP.BASE64Decode(signString, out signBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				EUMarshal signPointer = new EUMarshal(signBinary);

				// This buffer is allocated to the size of the native sign-info structure and is
				// passed for the native call to fill.
				intInfoPointer = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);
				// Only the first four bytes are cleared before the native call fills the
				// structure.
				Marshal.WriteInt32(intInfoPointer.DataPtr, 0);

				error = (int)EUCtxVerifyHash(hashContext, (IntPtr)signIndex, 
					signPointer.DataPtr, signPointer.DataLength, intInfoPointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				// If the new EU_SIGN_INFO holds a signInfoPtr, the local reference is cleared.
				// Ownership then passes to signInfo, and the finally block leaves the buffer
				// allocated.
				signInfo = new IEUSignCP.EU_SIGN_INFO(intInfoPointer);
				if (signInfo.signInfoPtr != null)
				{
					intInfoPointer = null;
				}
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (intInfoPointer != null)
				{
					// This runs only when ownership was not handed over, for example when the
					// native call fails. The buffer is released with hashContext, the same handle
					// given to the native call.
					IEUSignCP.FreeSignInfoInternal(intInfoPointer, hashContext);
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Verifies a signature against a hash value supplied directly, with no hash context. Both
		/// strings are Base64-decoded over their binary forms, hash first. The sign-info buffer
		/// handling matches CtxVerifyHashInternal.
		/// </summary>
		private static int CtxVerifyHashValueInternal(IntPtr context,
			String hashString, byte[] hashBinary,
			int signIndex, String signString, byte[] signBinary,
			out EU_SIGN_INFO signInfo)
		{
			EUMarshal intInfoPointer = null;
			signInfo = new IEUSignCP.EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;

			try
			{ 
				int error;

				if (hashString != null)
				{
					error = IEUSignCP.BASE64Decode(hashString, out hashBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				if (signString != null)
				{
					error = IEUSignCP.BASE64Decode(signString, out signBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				EUMarshal hashPointer = new EUMarshal(hashBinary);
				EUMarshal signPointer = new EUMarshal(signBinary);

				intInfoPointer = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);
				Marshal.WriteInt32(intInfoPointer.DataPtr, 0);

				error = (int)EUCtxVerifyHashValue(context, 
					hashPointer.DataPtr, hashPointer.DataLength,
					(IntPtr)signIndex, signPointer.DataPtr, signPointer.DataLength,
					intInfoPointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				signInfo = new IEUSignCP.EU_SIGN_INFO(intInfoPointer);
				if (signInfo.signInfoPtr != null)
				{
					intInfoPointer = null;
				}
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (intInfoPointer != null)
				{
					IEUSignCP.FreeSignInfoInternal(intInfoPointer, context);
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Verifies a detached signature against the given data. The data follows the string-first
		/// rule: dataString is marshalled as text with flag false, not decoded. The signature
		/// follows the usual Base64 override, and the sign-info ownership hand-off matches the
		/// other verification methods.
		/// </summary>
		private static int CtxVerifyDataInternal(IntPtr context,
			String dataString, byte[] dataBinary,
			int signIndex, String signString, byte[] signBinary,
			out EU_SIGN_INFO signInfo)
		{
			EUMarshal intInfoPointer = null;
			signInfo = new IEUSignCP.EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;

			try
			{ 
				int error;

				if (signString != null)
				{
					error = IEUSignCP.BASE64Decode(signString, out signBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				EUMarshal dataPointer = new EUMarshal();
				EUMarshal signPointer = new EUMarshal(signBinary);

				intInfoPointer = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);
				Marshal.WriteInt32(intInfoPointer.DataPtr, 0);

				if (dataString != null)
				{
					dataPointer = new EUMarshal(dataString, false);
				}
				else if (dataBinary != null)
				{
					dataPointer = new EUMarshal(dataBinary);
				}

				error = (int)EUCtxVerifyData(context, 
					dataPointer.DataPtr, dataPointer.DataLength,
					(IntPtr)signIndex, signPointer.DataPtr, signPointer.DataLength,
					intInfoPointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				signInfo = new IEUSignCP.EU_SIGN_INFO(intInfoPointer);
				if (signInfo.signInfoPtr != null)
				{
					intInfoPointer = null;
				}
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (intInfoPointer != null)
				{
					IEUSignCP.FreeSignInfoInternal(intInfoPointer, context);
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Verifies a signature that carries its own data and returns both the extracted data and
		/// the sign info. The data output buffer is always freed in finally. The sign-info buffer
		/// is freed only when it was not handed over to signInfo.
		/// </summary>
		private static int CtxVerifyDataInternalInternal(IntPtr context, 
			int signIndex, String signString, byte[] signBinary,
			out byte[] data, out EU_SIGN_INFO signInfo)
		{
			EUMarshal dataPointer = null;
			EUMarshal intInfoPointer = null;
			data = null;
			signInfo = new IEUSignCP.EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;

			try
			{ 
				int error;

				if (signString != null)
				{
					error = IEUSignCP.BASE64Decode(signString, out signBinary);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				EUMarshal signPointer = new EUMarshal(signBinary);

				// Both native outputs are allocated before the call, so each must be released on
				// every path; that is why both locals start as null outside the try block.
				dataPointer = new EUMarshal(true, context);
				intInfoPointer = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);
				Marshal.WriteInt32(intInfoPointer.DataPtr, 0);

				error = (int)EUCtxVerifyDataInternal(context, (IntPtr)signIndex, 
					signPointer.DataPtr, signPointer.DataLength, 
					dataPointer.DataPtr, dataPointer.BinaryDataLengthPtr,
					intInfoPointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				// signInfo is built before the data is copied, so ownership of the sign-info
				// buffer has already moved to the result by the time the data copy runs.
				signInfo = new IEUSignCP.EU_SIGN_INFO(intInfoPointer);
				if (signInfo.signInfoPtr != null)
				{
					intInfoPointer = null;
				}

				data = dataPointer.GetBinaryData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (dataPointer != null)
				{
					dataPointer.FreeData();
				}
				if (intInfoPointer != null)
				{
					IEUSignCP.FreeSignInfoInternal(intInfoPointer, context);
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Verifies the signature stored in fileNameWithSign against the data file fileName and
		/// fills signInfo. Its buffer preparation and ownership hand-off match
		/// CtxVerifyHashInternal.
		/// </summary>
		private static int CtxVerifyFileInternal(IntPtr context,
			int signIndex, String fileNameWithSign,
			String fileName, out EU_SIGN_INFO signInfo)
		{
			EUMarshal intInfoPointer = null;
			signInfo = new IEUSignCP.EU_SIGN_INFO();
			signInfo.filled = false;
			signInfo.intSignInfo = IntPtr.Zero;

			try
			{ 
				int error;

				EUMarshal fileNameWithSignPointer = new EUMarshal(fileNameWithSign, true);
				EUMarshal fileNamePointer = new EUMarshal(fileName, true);

				intInfoPointer = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);
				Marshal.WriteInt32(intInfoPointer.DataPtr, 0);

				error = (int)EUCtxVerifyFile(context, (IntPtr)signIndex, 
					fileNameWithSignPointer.DataPtr, fileNamePointer.DataPtr, intInfoPointer.DataPtr);
				if (error != (int)EU_ERROR.EU_NO_ERROR)
				{
					return error;
				}

				signInfo = new IEUSignCP.EU_SIGN_INFO(intInfoPointer);
				if (signInfo.signInfoPtr != null)
				{
					intInfoPointer = null;
				}
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (intInfoPointer != null)
				{
					IEUSignCP.FreeSignInfoInternal(intInfoPointer, context);
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Passes the native sender-info pointer to the display routine. When senderInfo is not
		/// filled, it returns success without doing anything.
		/// </summary>
		private static int ShowSenderInfoInternal(EU_SENDER_INFO senderInfo)
		{
			try
			{
				if (!senderInfo.filled)
					return (int)EU_ERROR.EU_NO_ERROR;

				EUShowSenderInfo(senderInfo.intSenderInfo);
			} catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Releases a native sender-info structure. When context is non-zero it uses the
		/// context-specific free routine, otherwise the global one, and then frees the EUMarshal
		/// buffer. Exceptions are swallowed because this overload reports nothing.
		/// </summary>
		private static void FreeSenderInfoInternal(EUMarshal senderInfoPtr, 
			IntPtr context = default(IntPtr))
		{
			try
			{
				// A buffer whose DataPtr is already zero has nothing to release.
				if (senderInfoPtr.DataPtr == IntPtr.Zero)
					return;

				if (context != IntPtr.Zero)
					EUCtxFreeSenderInfo(context, senderInfoPtr.DataPtr);
				else
					EUFreeSenderInfo(senderInfoPtr.DataPtr);
				senderInfoPtr.FreeData();
			} catch (Exception exc)
			{
				// Nothing to do
			}
		}

		/// <summary>
		/// Frees a filled EU_SENDER_INFO and resets filled, intSenderInfo and senderInfoPtr, so a
		/// repeat call finds filled false and returns EU_NO_ERROR without touching native memory
		/// again.
		/// </summary>
		private static int FreeSenderInfoInternal(ref EU_SENDER_INFO senderInfo, 
			IntPtr context = default(IntPtr))
		{
			try
			{
				if (!senderInfo.filled || senderInfo.intSenderInfo == IntPtr.Zero)
					return (int)EU_ERROR.EU_NO_ERROR;

				FreeSenderInfoInternal(senderInfo.senderInfoPtr, context);
				senderInfo.filled = false;
				senderInfo.intSenderInfo = IntPtr.Zero;
				senderInfo.senderInfoPtr = null;
			}
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			return (int)EU_ERROR.EU_NO_ERROR;
		}

		/// <summary>
		/// Reads the sender's certificate info from enveloped data for a recipient certificate. The
		/// certificate is a ref parameter: only when the caller passes a non-null array is an
		/// output buffer allocated and the array replaced with the sender certificate. The context
		/// decides between the context-bound native call and the global one, and it also decides
		/// how a string input is handled.
		/// </summary>
		private static int GetSenderInfoInternal(String envelopedDataString, byte[] envelopedDataBinary, 
			byte[] recipientCert, out bool dynamicKey, out EU_CERT_INFO_EX info, 
			ref byte[] certificate, IntPtr context = default(IntPtr))
		{
			EUMarshal intInfoPointerPointer = null;
			EUMarshal certPointer = null;
			info = new IEUSignCP.EU_CERT_INFO_EX();
			dynamicKey = false;

			try
			{
				int error;

				// The global native call takes a string pointer as well as a binary pointer and
				// length, so two holders exist. Only one of them is filled, and the other stays
				// empty.
				EUMarshal envelopedDataPointer = new EUMarshal();
				EUMarshal envelopedDataPointerInternal = new EUMarshal();
				EUMarshal recipientCertPointer = new EUMarshal(recipientCert);
				EUMarshal dynamicKeyPointer = new EUMarshal(IEUSignCP.EUMarshal.INT_SIZE);

				// This pointer slot is zeroed for the same reason as in CtxGetSignerInfoInternal,
				// and it is released in finally with the same context.
				intInfoPointerPointer = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
				Marshal.WriteIntPtr(intInfoPointerPointer.DataPtr, IntPtr.Zero);
				
				// When no certificate is requested, this empty marshal is passed in place of an
				// output buffer.
				certPointer = new EUMarshal();
				if (certificate != null)
					certPointer = new EUMarshal(true, context);
				
				// On the context path, a string input is Base64-decoded and only the binary form
				// reaches the native call.
				if (context != IntPtr.Zero)
				{
					if (envelopedDataString != null)
					{
						error = IEUSignCP.BASE64Decode(envelopedDataString, out envelopedDataBinary);
						if (error != (int)EU_ERROR.EU_NO_ERROR)
						{
							return error;
						}
					}
					if (envelopedDataBinary != null)
					{
						envelopedDataPointerInternal = new EUMarshal(envelopedDataBinary);
					}

					error = (int)EUCtxGetSenderInfo(context, 
						envelopedDataPointerInternal.DataPtr, envelopedDataPointerInternal.DataLength,
						recipientCertPointer.DataPtr, recipientCertPointer.DataLength,
						dynamicKeyPointer.DataPtr, intInfoPointerPointer.DataPtr, 
						certPointer.DataPtr, certPointer.BinaryDataLengthPtr);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				} else
				{
					if (envelopedDataString != null)
					{
						// On the global path the string is not decoded. It is marshalled with flag
						// true and passed as the separate string argument, and in that case the
						// binary argument is ignored.
						envelopedDataPointer = new EUMarshal(envelopedDataString, true); 
					}
					else if (envelopedDataBinary != null)
					{
						envelopedDataPointerInternal = new EUMarshal(envelopedDataBinary);
					}

					error = (int)EUGetSenderInfo(
						envelopedDataPointer.DataPtr, 
						envelopedDataPointerInternal.DataPtr, envelopedDataPointerInternal.DataLength,
						recipientCertPointer.DataPtr, recipientCertPointer.DataLength,
						dynamicKeyPointer.DataPtr, intInfoPointerPointer.DataPtr, 
						certPointer.DataPtr, certPointer.BinaryDataLengthPtr);
					if (error != (int)EU_ERROR.EU_NO_ERROR)
					{
						return error;
					}
				}

				// dynamicKey and info are read only after success; on failure they keep their
				// initial false and default values.
				dynamicKey = dynamicKeyPointer.GetBoolData();

				info = new IEUSignCP.EU_CERT_INFO_EX(intInfoPointerPointer.GetPointerData());
				if (certificate != null)
					certificate = certPointer.GetBinaryData();
			}
			catch (EUSignCPException exc)
			{
				return exc.errorCode;
			} 
			catch (Exception exc)
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// The context passed here may be zero, matching the global native call used on
				// that path.
				IEUSignCP.FreeCertInfoInternalEx(intInfoPointerPointer, context);
				if(certPointer != null)
				{
					certPointer.FreeData();
				}
			}

			return (int)EU_ERROR.EU_NO_ERROR;
		}
	}
}
