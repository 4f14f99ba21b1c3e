/*
 * Wraps context-based signing, signature inspection and verification, and data enveloping and
 * developing as public overloads. The overloads differ mainly in whether data is passed as a
 * String, a byte array or a file name. Each typed overload forwards to a matching Internal method:
 * it fills the parameter slot for the form it was given and passes null in the slot for the other
 * form. Most wrappers hand any code other than EU_ERROR_NONE to RaiseError, then return that same
 * code. Overloads that return a String get bytes from the internal call and pass them through
 * BASE64Encode. Context handles are only forwarded here; none are created or released.
 */
using System;

namespace Common.EUSignDroid
{
	public partial class IEUSignCP
	{
		/// <summary>
		/// Appends a signature to previousSign, with the signed hash taken from hashContext rather
		/// than from a data argument. This overload takes the previous signature as a String and
		/// returns the new one as a String.
		/// </summary>
		public static int CtxAppendSignHash(
			IntPtr privateKeyContext,
			int signAlgo,
			IntPtr hashContext,
			String previousSign,
			bool appendCert,
			out String sign)
		{
			// Cleared first so that on any failure the caller gets null, not a stale value; it is
			// set only by a successful BASE64Encode.
			sign = null;
			byte[] signBinary;
			// The String previousSign goes in the String slot and null in the byte slot, so the
			// internal method sees exactly one previous-signature form.
			int res = CtxAppendSignHashInternal(
				privateKeyContext,
				signAlgo,
				hashContext,
				previousSign,
				null,
				appendCert,
				out signBinary);
			// Encoding runs only after a successful signing step. Example: if signing returns an
			// error code, encoding is skipped, RaiseError gets that code, sign stays null, and the
			// code is returned.
			if (res == EU_ERROR_NONE)
			{
				// The encoding result overwrites res. A signing step that succeeds followed by an
				// encoding that fails therefore reports the encoding code, not EU_ERROR_NONE.
				res = BASE64Encode(signBinary, out sign);
				if (res != EU_ERROR_NONE)
				{
					RaiseError(res);
				}
			}
			else
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Byte-array form of the append: previousSign goes in the byte slot with null in the
		/// String slot, and the internal call writes the result straight into sign with no encoding
		/// step.
		/// </summary>
		public static int CtxAppendSignHash(
			IntPtr privateKeyContext,
			int signAlgo,
			IntPtr hashContext,
			byte[] previousSign,
			bool appendCert,
			out byte[] sign)
		{
			int res = CtxAppendSignHashInternal(
				privateKeyContext,
				signAlgo,
				hashContext,
				null,
				previousSign,
				appendCert,
				out sign);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Appends a signature over a hash value supplied by the caller instead of a hash context.
		/// Here both the hash and the previous signature are Strings.
		/// </summary>
		public static int CtxAppendSignHashValue(
			IntPtr privateKeyContext,
			int signAlgo,
			String hash,
			String previousSign,
			bool appendCert,
			out String sign)
		{
			sign = null;
			byte[] signBinary;
			// Argument order is String hash, byte hash, String previous signature, byte previous
			// signature. This overload fills the two String slots and nulls the byte slots.
			int res = CtxAppendSignHashValueInternal(
				privateKeyContext,
				signAlgo,
				hash,
				null,
				previousSign,
				null,
				appendCert,
				out signBinary);
			if (res == EU_ERROR_NONE)
			{
				res = BASE64Encode(signBinary, out sign);
				if (res != EU_ERROR_NONE)
				{
					RaiseError(res);
				}
			}
			else
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Byte-array counterpart: it fills the byte hash and byte previous-signature slots, nulls
		/// the String ones, and gets raw bytes back without Base64 encoding.
		/// </summary>
		public static int CtxAppendSignHashValue(
			IntPtr privateKeyContext,
			int signAlgo,
			byte[] hash,
			byte[] previousSign,
			bool appendCert,
			out byte[] sign)
		{
			int res = CtxAppendSignHashValueInternal(
				privateKeyContext,
				signAlgo,
				null,
				hash,
				null,
				previousSign,
				appendCert,
				out sign);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Appends a signature computed over the data itself. Data and previous signature are
		/// Strings here, and the result is Base64-encoded into a String.
		/// </summary>
		public static int CtxAppendSign(
			IntPtr privateKeyContext,
			int signAlgo,
			String data,
			String previousSign,
			bool appendCert,
			out String sign)
		{
			sign = null;
			byte[] signBinary;
			// Same slot layout as the hash-value variant: String data, byte data, String previous
			// signature, byte previous signature. Only the String pair is filled.
			int res = CtxAppendSignInternal(
				privateKeyContext,
				signAlgo,
				data,
				null,
				previousSign,
				null,
				appendCert,
				out signBinary);
			if (res == EU_ERROR_NONE)
			{
				res = BASE64Encode(signBinary, out sign);
				if (res != EU_ERROR_NONE)
				{
					RaiseError(res);
				}
			}
			else
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Byte-array data and previous signature go straight through, and sign receives whatever
		/// the internal call wrote.
		/// </summary>
		public static int CtxAppendSign(
			IntPtr privateKeyContext,
			int signAlgo,
			byte[] data,
			byte[] previousSign,
			bool appendCert,
			out byte[] sign)
		{
			int res = CtxAppendSignInternal(
				privateKeyContext,
				signAlgo,
				null,
				data,
				null,
				previousSign,
				appendCert,
				out sign);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// File-based append: it reads the data from fileName and the existing signature from
		/// fileNameWithPrevSign, and writes the combined result to fileNameWithSign. No output
		/// value is returned beyond the result code.
		/// </summary>
		public static int CtxAppendSignFile(
			IntPtr privateKeyContext,
			int signAlgo,
			String fileName,
			String fileNameWithPrevSign,
			bool appendCert,
			String fileNameWithSign)
		{
			int res = CtxAppendSignFileInternal(
				privateKeyContext,
				signAlgo,
				fileName,
				fileNameWithPrevSign,
				appendCert,
				fileNameWithSign);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Builds a signature structure for data and certificate through the context given. The
		/// four overloads cover every pairing of String or byte data with String or byte output.
		/// </summary>
		public static int CtxCreateEmptySign(
			IntPtr context,
			int signAlgo,
			String data,
			byte[] certificate,
			out String sign)
		{
			sign = null;
			byte[] signBinary;
			// String data goes in the String slot with null for bytes. The certificate is always
			// passed as bytes, whatever form the data takes.
			int res = CtxCreateEmptySignInternal(
				context,
				signAlgo,
				data,
				null,
				certificate,
				out signBinary);
			if (res == EU_ERROR_NONE)
			{
				res = BASE64Encode(signBinary, out sign);
				if (res != EU_ERROR_NONE)
				{
					RaiseError(res);
				}
			}
			else
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Same String data as the previous overload, but the bytes from the internal call are
		/// returned directly with no Base64 step.
		/// </summary>
		public static int CtxCreateEmptySign(
			IntPtr context,
			int signAlgo,
			String data,
			byte[] certificate,
			out byte[] sign)
		{
			int res = CtxCreateEmptySignInternal(
				context,
				signAlgo,
				data,
				null,
				certificate,
				out sign);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Byte data with String output: the data moves to the byte slot, and the bytes returned
		/// are then Base64-encoded as in the other String-returning overloads.
		/// </summary>
		public static int CtxCreateEmptySign(
			IntPtr context,
			int signAlgo,
			byte[] data,
			byte[] certificate,
			out String sign)
		{
			sign = null;
			byte[] signBinary;
			int res = CtxCreateEmptySignInternal(
				context,
				signAlgo,
				null,
				data,
				certificate,
				out signBinary);
			if (res == EU_ERROR_NONE)
			{
				res = BASE64Encode(signBinary, out sign);
				if (res != EU_ERROR_NONE)
				{
					RaiseError(res);
				}
			}
			else
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Byte data with byte output, so the internal result reaches sign unchanged.
		/// </summary>
		public static int CtxCreateEmptySign(
			IntPtr context,
			int signAlgo,
			byte[] data,
			byte[] certificate,
			out byte[] sign)
		{
			int res = CtxCreateEmptySignInternal(
				context,
				signAlgo,
				null,
				data,
				certificate,
				out sign);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Produces a signer element from a hash using the private key context. The String overload
		/// passes hash in the String slot and encodes the bytes it gets back.
		/// </summary>
		public static int CtxCreateSigner(
			IntPtr privateKeyContext,
			int signAlgo,
			String hash, out String signer)
		{
			signer = null;
			byte[] signerBinary;
			int res = CtxCreateSignerInternal(privateKeyContext, signAlgo, hash, null, out signerBinary);
			if (res == EU_ERROR_NONE)
			{
				res = BASE64Encode(signerBinary, out signer);
				if (res != EU_ERROR_NONE)
				{
					RaiseError(res);
				}
			}
			else
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Byte-array overload of the signer step: the hash goes in the byte slot and signer comes
		/// back as raw bytes.
		/// </summary>
		public static int CtxCreateSigner(
			IntPtr privateKeyContext,
			int signAlgo,
			byte[] hash,
			out byte[] signer)
		{
			signer = null;
			int res = CtxCreateSignerInternal(privateKeyContext, signAlgo, null, hash, out signer);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Adds a signer element, such as one from CtxCreateSigner, together with its certificate
		/// to prevSign. String signer and previous sign fill the String slots, and the result is
		/// Base64-encoded.
		/// </summary>
		public static int CtxAppendSigner(
			IntPtr context,
			int signAlgo,
			String signer,
			byte[] certificate,
			String prevSign,
			out String sign)
		{
			sign = null;
			byte[] signBinary;
			// Argument order is String signer, byte signer, certificate, String previous sign,
			// byte previous sign. The certificate slot is always bytes.
			int res = CtxAppendSignerInternal(
				context,
				signAlgo,
				signer,
				null,
				certificate,
				prevSign,
				null,
				out signBinary);
			if (res == EU_ERROR_NONE)
			{
				res = BASE64Encode(signBinary, out sign);
				if (res != EU_ERROR_NONE)
				{
					RaiseError(res);
				}
			}
			else
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Byte-array counterpart of the signer append, with null in both String slots.
		/// </summary>
		public static int CtxAppendSigner(
			IntPtr context,
			int signAlgo,
			byte[] signer,
			byte[] certificate,
			byte[] prevSign,
			out byte[] sign)
		{
			int res = CtxAppendSignerInternal(
				context,
				signAlgo,
				null,
				signer,
				certificate,
				null,
				prevSign,
				out sign);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Reports through count how many signatures the signature holds. The overloads differ only
		/// in whether sign is a String or bytes.
		/// </summary>
		public static int CtxGetSignsCount(
			IntPtr context,
			String sign,
			out int count)
		{
			int res = CtxGetSignsCountInternal(context, sign, null, out count);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int CtxGetSignsCount(
			IntPtr context,
			byte[] sign,
			out int count)
		{
			int res = CtxGetSignsCountInternal(context, null, sign, out count);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// File form of the signature count: the signature is read from fileNameWithSign.
		/// </summary>
		public static int CtxGetFileSignsCount(
			IntPtr context,
			String fileNameWithSign,
			out int count)
		{
			int res = CtxGetFileSignsCountInternal(context, fileNameWithSign, out count);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Returns certificate details and the certificate bytes for the signer at signIndex. Valid
		/// index values are decided by the internal call; CtxGetSignsCount gives the count to
		/// iterate up to.
		/// </summary>
		public static int CtxGetSignerInfo(
			IntPtr context, int signIndex,
			String sign,
			out EU_CERT_INFO_EX info,
			out byte[] certificate)
		{
			int res = CtxGetSignerInfoInternal(context, signIndex, sign, null, out info, out certificate);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int CtxGetSignerInfo(
			IntPtr context,
			int signIndex,
			byte[] sign,
			out EU_CERT_INFO_EX info,
			out byte[] certificate)
		{
			int res = CtxGetSignerInfoInternal(context, signIndex, null, sign, out info, out certificate);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// File form of the signer lookup: the signature is read from fileNameWithSign.
		/// </summary>
		public static int CtxGetFileSignerInfo(
			IntPtr context,
			int signIndex,
			String fileNameWithSign,
			out EU_CERT_INFO_EX info,
			out byte[] certificate)
		{
			int res = CtxGetFileSignerInfoInternal(context, signIndex, fileNameWithSign, out info, out certificate);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Tells through available whether signedData carries its data. That check decides whether
		/// CtxGetDataFromSignedData, which extracts that data, is worth calling.
		/// </summary>
		public static int CtxIsDataInSignedDataAvailable(
			IntPtr context,
			String signedData,
			out bool available)
		{
			int res = CtxIsDataInSignedDataAvailableInternal(context, signedData, null, out available);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int CtxIsDataInSignedDataAvailable(
			IntPtr context,
			byte[] signedData,
			out bool available)
		{
			int res = CtxIsDataInSignedDataAvailableInternal(context, null, signedData, out available);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// File form of the data-availability check.
		/// </summary>
		public static int CtxIsDataInSignedFileAvailable(
			IntPtr context,
			String fileNameWithSignedData,
			out bool available)
		{
			int res = CtxIsDataInSignedFileAvailableInternal(context, fileNameWithSignedData, out available);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Extracts the data embedded in signedData as bytes. String and byte overloads differ only
		/// in which input slot is filled.
		/// </summary>
		public static int CtxGetDataFromSignedData(
			IntPtr context,
			String signedData,
			out byte[] data)
		{
			int res = CtxGetDataFromSignedDataInternal(context, signedData, null, out data);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int CtxGetDataFromSignedData(
			IntPtr context,
			byte[] signedData,
			out byte[] data)
		{
			int res = CtxGetDataFromSignedDataInternal(context, null, signedData, out data);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// File form of the extraction: the embedded data is read from fileNameWithSignedData and
		/// written to fileName.
		/// </summary>
		public static int CtxGetDataFromSignedFile(
			IntPtr context,
			String fileNameWithSignedData,
			String fileName)
		{
			int res = CtxGetDataFromSignedFileInternal(context, fileNameWithSignedData, fileName);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Verifies the signature at signIndex against the hash held in hashContext. Unlike most
		/// wrappers here, it returns the internal code directly without passing failures to
		/// RaiseError, so the caller must check the returned code.
		/// </summary>
		public static int CtxVerifyHash(
			IntPtr hashContext,
			int signIndex,
			String sign,
			out EU_SIGN_INFO info)
		{
			return CtxVerifyHashInternal(hashContext, signIndex, sign, null, out info);
		}
		public static int CtxVerifyHash(
			IntPtr hashContext,
			int signIndex,
			byte[] sign,
			out EU_SIGN_INFO info)
		{
			return CtxVerifyHashInternal(hashContext, signIndex, null, sign, out info);
		}
		/// <summary>
		/// Verifies the signature at signIndex against a hash the caller supplies. The four
		/// overloads cover String or byte hash with String or byte sign. Like CtxVerifyHash, they
		/// return the internal code without calling RaiseError.
		/// </summary>
		public static int CtxVerifyHashValue(
			IntPtr context,
			String hash,
			int signIndex,
			String sign,
			out EU_SIGN_INFO info)
		{
			// Argument order is String hash, byte hash, index, String sign, byte sign. Each
			// overload fills one slot of each pair.
			return CtxVerifyHashValueInternal(context, hash, null, signIndex, sign, null, out info);
		}
		public static int CtxVerifyHashValue(
			IntPtr context,
			String hash,
			int signIndex,
			byte[] sign,
			out EU_SIGN_INFO info)
		{
			return CtxVerifyHashValueInternal(context, hash, null, signIndex, null, sign, out info);
		}
		public static int CtxVerifyHashValue(
			IntPtr context,
			byte[] hash,
			int signIndex,
			String sign,
			out EU_SIGN_INFO info)
		{
			return CtxVerifyHashValueInternal(context, null, hash, signIndex, sign, null, out info);
		}
		public static int CtxVerifyHashValue(
			IntPtr context,
			byte[] hash,
			int signIndex,
			byte[] sign,
			out EU_SIGN_INFO info)
		{
			return CtxVerifyHashValueInternal(context, null, hash, signIndex, null, sign, out info);
		}
		/// <summary>
		/// Verifies the signature at signIndex against separately supplied data. The four overloads
		/// cover each pairing of String or byte data and sign, and these do pass failures to
		/// RaiseError.
		/// </summary>
		public static int CtxVerifyData(
			IntPtr context,
			String data,
			int signIndex,
			String sign,
			out EU_SIGN_INFO info)
		{
			int res = CtxVerifyDataInternal(context, data, null, signIndex, sign, null, out info);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int CtxVerifyData(
			IntPtr context,
			String data,
			int signIndex,
			byte[] sign,
			out EU_SIGN_INFO info)
		{
			int res = CtxVerifyDataInternal(context, data, null, signIndex, null, sign, out info);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int CtxVerifyData(
			IntPtr context,
			byte[] data,
			int signIndex,
			String sign,
			out EU_SIGN_INFO info)
		{
			int res = CtxVerifyDataInternal(context, null, data, signIndex, sign, null, out info);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int CtxVerifyData(
			IntPtr context,
			byte[] data,
			int signIndex,
			byte[] sign,
			out EU_SIGN_INFO info)
		{
			int res = CtxVerifyDataInternal(context, null, data, signIndex, null, sign, out info);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Verifies a signature that carries its own data and returns that data together with the
		/// sign info. No separate data argument is taken, unlike CtxVerifyData.
		/// </summary>
		public static int CtxVerifyDataInternal(
			IntPtr context,
			int signIndex,
			String sign,
			out byte[] data,
			out EU_SIGN_INFO info)
		{
			// Forwards to the method with the doubled Internal suffix. This overload fills the
			// String sign slot and nulls the byte one; the next overload does the reverse.
			int res = CtxVerifyDataInternalInternal(context, signIndex, sign, null, out data, out info);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int CtxVerifyDataInternal(
			IntPtr context,
			int signIndex,
			byte[] sign,
			out byte[] data,
			out EU_SIGN_INFO info)
		{
			int res = CtxVerifyDataInternalInternal(context, signIndex, null, sign, out data, out info);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// File form of verification: the signature is read from fileNameWithSign and the data from
		/// fileName, and the outcome for signIndex comes back in info.
		/// </summary>
		public static int CtxVerifyFile(
			IntPtr context,
			int signIndex,
			String fileNameWithSign,
			String fileName,
			out EU_SIGN_INFO info)
		{
			int res = CtxVerifyFileInternal(context, signIndex, fileNameWithSign, fileName, out info);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Passes senderInfo to the internal display routine. The method returns nothing, so a
		/// failure shows up only through RaiseError.
		/// </summary>
		public static void ShowSenderInfo(EU_SENDER_INFO senderInfo)
		{
			int res = ShowSenderInfoInternal(senderInfo);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
		}
		/// <summary>
		/// Releases what senderInfo holds by passing IntPtr.Zero as the context. CtxFreeSenderInfo
		/// is the variant that forwards a real context.
		/// </summary>
		public static void FreeSenderInfo(ref EU_SENDER_INFO senderInfo)
		{
			int res = FreeSenderInfoInternal(ref senderInfo, System.IntPtr.Zero);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
		}
		/// <summary>
		/// Context variant of FreeSenderInfo: the same internal call, but with the given context in
		/// place of IntPtr.Zero.
		/// </summary>
		public static void CtxFreeSenderInfo(IntPtr context, ref EU_SENDER_INFO senderInfo)
		{
			int res = FreeSenderInfoInternal(ref senderInfo, context);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
		}
		/// <summary>
		/// Reads sender details from enveloped data for the given recipient certificate. dynamicKey
		/// and info are outputs, and certificate is passed by ref so the internal call can replace
		/// it.
		/// </summary>
		public static int GetSenderInfo(
			String envelopedData,
			byte[] recipientCert,
			out bool dynamicKey,
			out EU_CERT_INFO_EX info,
			ref byte[] certificate)
		{
			// The trailing argument stays at its default. The context overload of
			// GetFileRecipientsCount passes its context in that same trailing position.
			int res = GetSenderInfoInternal(
				envelopedData,
				null,
				recipientCert,
				out dynamicKey,
				out info,
				ref certificate,
				default);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int GetSenderInfo(
			byte[] envelopedData,
			byte[] recipientCert,
			out bool dynamicKey,
			out EU_CERT_INFO_EX info,
			ref byte[] certificate)
		{
			int res = GetSenderInfoInternal(
				null,
				envelopedData,
				recipientCert,
				out dynamicKey,
				out info,
				ref certificate,
				default);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// File form of the sender lookup, with the same trailing default argument.
		/// </summary>
		public static int GetFileSenderInfo(
			String envelopedFileName,
			byte[] recipientCert,
			out bool dynamicKey,
			out EU_CERT_INFO_EX info,
			ref byte[] certificate)
		{
			int res = GetFileSenderInfoInternal(
				envelopedFileName,
				recipientCert,
				out dynamicKey,
				out info,
				ref certificate,
				default);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Counts the recipients of enveloped data. The String and byte overloads fill different
		/// input slots and both leave the trailing argument at its default.
		/// </summary>
		public static int GetRecipientsCount(
			String envelopedData,
			out int count)
		{
			int res = GetRecipientsCountInternal(envelopedData, null, out count, default);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int GetRecipientsCount(
			byte[] envelopedData,
			out int count)
		{
			int res = GetRecipientsCountInternal(null, envelopedData, out count, default);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int GetFileRecipientsCount(
			String envelopedFileName,
			out int count)
		{
			int res = GetFileRecipientsCountInternal(envelopedFileName, out count, default);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Same file count as the previous overload, except that the given context replaces the
		/// default trailing argument.
		/// </summary>
		public static int GetFileRecipientsCount(
			IntPtr context,
			String envelopedFileName,
			out int count)
		{
			int res = GetFileRecipientsCountInternal(envelopedFileName, out count, context);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Returns the type, issuer, serial and key identifier for the recipient at recipientIndex.
		/// GetRecipientsCount gives the count to iterate up to.
		/// </summary>
		public static int GetRecipientInfo(
			int recipientIndex,
			String envelopedData,
			out int recipientInfoType,
			out String recipientIssuer,
			out String recipientSerial,
			out String recipientKeyID)
		{
			int res = GetRecipientInfoInternal(
				recipientIndex,
				envelopedData,
				null,
				out recipientInfoType,
				out recipientIssuer,
				out recipientSerial,
				out recipientKeyID,
				default);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int GetRecipientInfo(
			int recipientIndex,
			byte[] envelopedData,
			out int recipientInfoType,
			out String recipientIssuer,
			out String recipientSerial,
			out String recipientKeyID)
		{
			int res = GetRecipientInfoInternal(
				recipientIndex,
				null,
				envelopedData,
				out recipientInfoType,
				out recipientIssuer,
				out recipientSerial,
				out recipientKeyID,
				default);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// File form of the recipient lookup, again with a default trailing argument.
		/// </summary>
		public static int GetFileRecipientInfo(
			int recipientIndex,
			String envelopedFileName,
			out int recipientInfoType,
			out String recipientIssuer,
			out String recipientSerial,
			out String recipientKeyID)
		{
			int res = GetFileRecipientInfoInternal(
				recipientIndex,
				envelopedFileName,
				out recipientInfoType,
				out recipientIssuer,
				out recipientSerial,
				out recipientKeyID, default);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Envelops data for one recipient named by issuer and serial, optionally signing it as
		/// well. This overload takes String data and returns a String.
		/// </summary>
		public static int EnvelopData(
			String recipientCertIssuer,
			String recipientCertSerial,
			bool signData,
			String data,
			out String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;
			// Both output forms go to the internal call by ref. The form the caller receives is
			// preset to an empty value and the other to null, so the caller gets "" rather than
			// null unless the internal call writes something else.
			envelopedData = "";
			res = EnvelopDataInternal(recipientCertIssuer, recipientCertSerial, signData,
				data, null, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// String data with byte output: the array is preset to new byte[0], and the unused String
		/// output is null.
		/// </summary>
		public static int EnvelopData(
			String recipientCertIssuer,
			String recipientCertSerial,
			bool signData,
			String data,
			out byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataInternal(recipientCertIssuer, recipientCertSerial, signData,
				data, null, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Byte data with byte output: the data moves to the byte input slot, and the outputs are
		/// prepared as in the previous overload.
		/// </summary>
		public static int EnvelopData(
			String recipientCertIssuer,
			String recipientCertSerial,
			bool signData,
			byte[] data,
			out byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataInternal(recipientCertIssuer, recipientCertSerial, signData,
				null, data, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Byte data with String output: the String output is preset to "" and the unused byte
		/// output is null.
		/// </summary>
		public static int EnvelopData(
			String recipientCertIssuer,
			String recipientCertSerial,
			bool signData,
			byte[] data,
			out String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			res = EnvelopDataInternal(recipientCertIssuer, recipientCertSerial, signData,
				null, data, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// RSA variant of EnvelopData, with the content encryption algorithm passed first. Inputs
		/// and outputs are laid out exactly as in the four EnvelopData overloads.
		/// </summary>
		public static int EnvelopDataRSA(
			EU_CONTENT_ENC_ALGO_TYPE algo,
			String recipientCertIssuer,
			String recipientCertSerial,
			bool signData,
			String data,
			out String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;

			envelopedData = "";
			res = EnvelopDataRSAInternal(algo, recipientCertIssuer, recipientCertSerial, signData,
				data, null, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int EnvelopDataRSA(
			EU_CONTENT_ENC_ALGO_TYPE algo,
			String recipientCertIssuer,
			String recipientCertSerial,
			bool signData,
			String data,
			out byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataRSAInternal(algo, recipientCertIssuer, recipientCertSerial, signData,
				data, null, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int EnvelopDataRSA(
			EU_CONTENT_ENC_ALGO_TYPE algo,
			String recipientCertIssuer,
			String recipientCertSerial,
			bool signData,
			byte[] data,
			out byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataRSAInternal(algo, recipientCertIssuer, recipientCertSerial, signData,
				null, data, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int EnvelopDataRSA(
			EU_CONTENT_ENC_ALGO_TYPE algo,
			String recipientCertIssuer,
			String recipientCertSerial,
			bool signData,
			byte[] data,
			out String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			res = EnvelopDataRSAInternal(algo, recipientCertIssuer, recipientCertSerial, signData,
				null, data, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Reverses enveloping: it returns the plain data and sender details. senderInfo can later
		/// be released with FreeSenderInfo or CtxFreeSenderInfo.
		/// </summary>
		public static int DevelopData(
			String envelopedData,
			out byte[] data,
			out EU_SENDER_INFO senderInfo)
		{
			int res = DevelopDataInternal(envelopedData, null, out data, out senderInfo);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int DevelopData(
			byte[] envelopedData,
			out byte[] data,
			out EU_SENDER_INFO senderInfo)
		{
			int res = DevelopDataInternal(null, envelopedData, out data, out senderInfo);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// File form of single-recipient enveloping: it reads from fileName and writes to
		/// envelopedFileName.
		/// </summary>
		public static int EnvelopFile(
			String recipientCertIssuer,
			String recipientCertSerial,
			bool signData,
			String fileName,
			String envelopedFileName)
		{
			int res = EnvelopFileInternal(recipientCertIssuer, recipientCertSerial, signData,
				fileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// RSA file form, taking the same algorithm-first argument as EnvelopDataRSA.
		/// </summary>
		public static int EnvelopFileRSA(
			EU_CONTENT_ENC_ALGO_TYPE algo,
			String recipientCertIssuer,
			String recipientCertSerial,
			bool signData,
			String fileName,
			String envelopedFileName)
		{
			int res = EnvelopFileRSAInternal(algo, recipientCertIssuer, recipientCertSerial, signData,
				fileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// File form of developing: the plain data goes to fileName and sender details to
		/// senderInfo.
		/// </summary>
		public static int DevelopFile(
			String envelopedFileName,
			String fileName,
			out EU_SENDER_INFO senderInfo)
		{
			int res = DevelopFileInternal(envelopedFileName, fileName, out senderInfo);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Envelops data for a recipient identified by certificate bytes rather than issuer and
		/// serial. Outputs are prepared and passed by ref as in EnvelopData.
		/// </summary>
		public static int RawEnvelopData(
			byte[] recipientCert,
			String data,
			out String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;

			envelopedData = "";
			res = RawEnvelopDataInternal(recipientCert, data, null, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int RawEnvelopData(
			byte[] recipientCert,
			String data,
			out byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = RawEnvelopDataInternal(recipientCert, data, null, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int RawEnvelopData(
			byte[] recipientCert,
			byte[] data,
			out byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = RawEnvelopDataInternal(recipientCert, null, data, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int RawEnvelopData(
			byte[] recipientCert,
			byte[] data,
			out String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			res = RawEnvelopDataInternal(recipientCert, null, data, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Develops data produced by the raw enveloping calls. String and byte overloads differ
		/// only in the input slot they fill.
		/// </summary>
		public static int RawDevelopData(String envelopedData,
			out byte[] data,
			out EU_SENDER_INFO senderInfo)
		{
			int res = RawDevelopDataInternal(envelopedData, null, out data, out senderInfo);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int RawDevelopData(
			byte[] envelopedData, out byte[] data,
			out EU_SENDER_INFO senderInfo)
		{
			int res = RawDevelopDataInternal(null, envelopedData, out data, out senderInfo);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Returns the check result as a bool rather than a result code. If the internal call
		/// fails, RaiseError sees the code, and the value returned is whatever result holds after
		/// the call.
		/// </summary>
		public static bool IsEnvelopedData(byte[] data)
		{
			int res;
			bool result;
			res = IsEnvelopedDataInternal(data, out result);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return result;
		}
		/// <summary>
		/// File form of the enveloped-data check, with the same bool return and handling of failure
		/// codes.
		/// </summary>
		public static bool IsEnvelopedFile(String fileName)
		{
			int res;
			bool result;
			res = IsEnvelopedFileInternal(fileName, out result);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return result;
		}
		/// <summary>
		/// Lists candidate recipient certificates as an array in certificates. The RSA variant that
		/// follows does the same through its own internal call.
		/// </summary>
		public static int GetReceiversCertificates(out EU_CERT_INFO_EX[] certificates)
		{
			int res = GetReceiversCertificatesInternal(out certificates);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int GetReceiversCertificatesRSA(out EU_CERT_INFO_EX[] certificates)
		{
			int res = GetReceiversCertificatesRSAInternal(out certificates);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Multi-recipient form of EnvelopData: issuers and serials come as parallel arrays. Their
		/// pairing by index is left to the internal call.
		/// </summary>
		public static int EnvelopDataEx(
			String[] recipientsCertIssuer,
			String[] recipientsCertSerial,
			bool signData,
			String data,
			out String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			res = EnvelopDataExInternal(recipientsCertIssuer, recipientsCertSerial, signData,
				data, null, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int EnvelopDataEx(
			String[] recipientsCertIssuer,
			String[] recipientsCertSerial,
			bool signData, String data,
			out byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataExInternal(recipientsCertIssuer, recipientsCertSerial, signData,
				data, null, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int EnvelopDataEx(
			String[] recipientsCertIssuer,
			String[] recipientsCertSerial,
			bool signData,
			byte[] data,
			out byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataExInternal(recipientsCertIssuer, recipientsCertSerial, signData,
				null, data, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int EnvelopDataEx(
			String[] recipientsCertIssuer,
			String[] recipientsCertSerial,
			bool signData,
			byte[] data,
			out String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			res = EnvelopDataExInternal(recipientsCertIssuer, recipientsCertSerial, signData,
				null, data, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// RSA multi-recipient enveloping, which combines the algorithm argument with the parallel
		/// issuer and serial arrays.
		/// </summary>
		public static int EnvelopDataRSAEx(
			EU_CONTENT_ENC_ALGO_TYPE algo,
			String[] recipientsCertIssuer,
			String[] recipientsCertSerial,
			bool signData,
			String data,
			out String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;

			envelopedData = "";
			res = EnvelopDataRSAExInternal(algo, recipientsCertIssuer, recipientsCertSerial,
				signData, data, null, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int EnvelopDataRSAEx(
			EU_CONTENT_ENC_ALGO_TYPE algo,
			String[] recipientsCertIssuer,
			String[] recipientsCertSerial,
			bool signData,
			String data,
			out byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataRSAExInternal(algo, recipientsCertIssuer, recipientsCertSerial,
				signData, data, null, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int EnvelopDataRSAEx(
			EU_CONTENT_ENC_ALGO_TYPE algo,
			String[] recipientsCertIssuer,
			String[] recipientsCertSerial,
			bool signData,
			byte[] data,
			out byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataRSAExInternal(algo, recipientsCertIssuer, recipientsCertSerial,
				signData, null, data, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		public static int EnvelopDataRSAEx(
			EU_CONTENT_ENC_ALGO_TYPE algo,
			String[] recipientsCertIssuer,
			String[] recipientsCertSerial,
			bool signData,
			byte[] data,
			out String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			res = EnvelopDataRSAExInternal(algo, recipientsCertIssuer, recipientsCertSerial,
				signData, null, data, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// File form of multi-recipient enveloping.
		/// </summary>
		public static int EnvelopFileEx(
			String[] recipientsCertIssuer,
			String[] recipientsCertSerial,
			bool signData,
			String fileName,
			String envelopedFileName)
		{
			int res = EnvelopFileExInternal(recipientsCertIssuer, recipientsCertSerial, signData,
				fileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// RSA file form of multi-recipient enveloping.
		/// </summary>
		public static int EnvelopFileRSAEx(
			EU_CONTENT_ENC_ALGO_TYPE algo,
			String[] recipientsCertIssuer,
			String[] recipientsCertSerial,
			bool signData,
			String fileName,
			String envelopedFileName)
		{
			int res = EnvelopFileRSAExInternal(algo, recipientsCertIssuer, recipientsCertSerial,
				signData, fileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Recipients are given as certificate byte arrays. In this overload the caller chooses the
		/// data and output forms through the ref pairs it fills. The output refs reach the internal
		/// call as they are, with no reset.
		/// </summary>
		public static int EnvelopDataToRecipients(
			byte[][] recipientCerts,
			bool signData,
			ref string dataString,
			ref byte[] dataBinary,
			ref string envelopedDataString,
			ref byte[] envelopedDataBinary)
		{
			// dataString and dataBinary are passed on as plain values, while both output refs are
			// passed by ref.
			int res = EnvelopDataToRecipientsInternal(recipientCerts,
				signData,
				dataString,
				dataBinary,
				ref envelopedDataString,
				ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Although envelopedData is a ref parameter, it is reset to "" before the call, so any
		/// value passed in is discarded. The unused byte output is null.
		/// </summary>
		public static int EnvelopDataToRecipients(
			byte[][] recipientCerts,
			bool signData,
			String data,
			ref String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			res = EnvelopDataToRecipientsInternal(recipientCerts, signData,
				data, null, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// String data with byte output: the ref array is reset to new byte[0], discarding the
		/// caller's value.
		/// </summary>
		public static int EnvelopDataToRecipients(
			byte[][] recipientCerts,
			bool signData,
			String data,
			ref byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataToRecipientsInternal(recipientCerts, signData,
				data, null, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Byte data with byte output: the data goes in the byte slot, and the output is reset to
		/// an empty array first.
		/// </summary>
		public static int EnvelopDataToRecipients(
			byte[][] recipientCerts,
			bool signData,
			byte[] data,
			ref byte[] envelopedData)
		{
			int res;
			String envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataToRecipientsInternal(recipientCerts, signData,
				null, data, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
		/// <summary>
		/// Byte data with String output: the ref String is reset to "" before the call, with null
		/// for the unused byte output.
		/// </summary>
		public static int EnvelopDataToRecipients(
			byte[][] recipientCerts,
			bool signData,
			byte[] data,
			ref String envelopedData)
		{
			int res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			res = EnvelopDataToRecipientsInternal(recipientCerts, signData,
				null, data, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
			}
			return res;
		}
	}
}
