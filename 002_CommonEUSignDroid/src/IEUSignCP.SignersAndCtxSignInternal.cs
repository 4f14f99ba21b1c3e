/*
 * Wraps native signing-library calls for IEUSignCP. The operations cover appending signatures to
 * files, hashes and existing signatures; building empty signatures and signers; sign and verify
 * sessions driven by contexts; RSA signing; old-format detection; and signing with an explicit
 * private-key context. Every method marshals its managed strings and byte arrays into EUMarshal
 * buffers, calls a native EU function, and turns the returned IntPtr into an int code where 0
 * means success. Results come back through ref or out parameters. When an output can be text or
 * bytes, the ref argument the caller passes as non-null chooses the form. No exception leaves
 * these methods: an EUSignCPException yields its errorCode and any other exception yields
 * EU_ERROR_UNKNOWN.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.EUSignDroid
{
    public partial class IEUSignCP
    {
        #region Internal functions

        /// <summary>
        /// Marshals the three paths and passes them to EUAppendSignFile in the order data file,
        /// previous-signature file, output file. externalSign is reduced to 1 or 0 for the native
        /// side. The method writes nothing back to the caller, so its only result is the returned
        /// code.
        /// </summary>
        private static int AppendSignFileInternal(string fileName, string fileNameWithPreviousSign,
            string fileNameWithSign, bool externalSign)
        {
            try
            {
                var strFile = new EUMarshal(fileName, true);
                var strPreviousSignFilePath = new EUMarshal(fileNameWithPreviousSign, true);
                var strSignFilePath = new EUMarshal(fileNameWithSign, true);
                // The native result arrives as a pointer-sized value, and casting through IntPtr
                // to int recovers the status code. Any nonzero code is returned unchanged, so
                // callers see the library's own error number rather than a translated one.
                int res = (int)(IntPtr)EUAppendSignFile(strFile.DataPtr,
                    strPreviousSignFilePath.DataPtr,
                    strSignFilePath.DataPtr,
                    externalSign ? 1 : 0);
                if (res != 0)
                    return res;
                    
            }
            catch (EUSignCPException ex)
            {
                // This catch and the one below turn exceptions into codes, so callers only ever
                // check the return value. An EUSignCPException hands back the code it carries, and
                // any other exception becomes EU_ERROR_UNKNOWN.
                return ex.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Calls EUVerifyFileSpecific with signIndex widened to IntPtr, the signed-file and
        /// data-file paths, and an empty sign-info buffer. On success the buffer is wrapped into
        /// signInfo. On any failure signInfo keeps the unfilled value set at entry, and the buffer
        /// is released in finally.
        /// </summary>
        private static int VerifyFileSpecificInternal(int signIndex, string fileNameWithSign,
            string fileName, out EU_SIGN_INFO signInfo)
        {
            EUMarshal euSignInfo = null;
            // signInfo is assigned before anything can fail, so the out parameter holds a defined,
            // unfilled value on every early return and in both catch paths.
            signInfo = new EU_SIGN_INFO { filled = false, intSignInfo = IntPtr.Zero };
            try
            {
                var strSignFilePath = new EUMarshal(fileNameWithSign, true);
                var strFile = new EUMarshal(fileName, true);

                // The sign-info buffer is sized by EU_SIGN_INFO_SIZE. Its first 32-bit field is
                // zeroed before the call, so that field starts from a known value rather than
                // whatever the allocation held.
                euSignInfo = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);
                System.Runtime.InteropServices.Marshal.WriteInt32(euSignInfo.DataPtr, 0);

                int res = (int)(IntPtr)EUVerifyFileSpecific((IntPtr)signIndex,
                    strSignFilePath.DataPtr, strFile.DataPtr, euSignInfo.DataPtr);
                if (res != 0)
                    return res;

                // Ownership passes here: once EU_SIGN_INFO wraps the buffer and reports a non-null
                // signInfoPtr, the local reference is cleared so finally will not free memory that
                // signInfo now refers to. If the native call failed or an exception was raised,
                // euSignInfo stays set and finally releases it through FreeSignInfoInternal.
                signInfo = new EU_SIGN_INFO(euSignInfo);
                if (signInfo.signInfoPtr != null)
                    euSignInfo = null; // detachment of memory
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
                if (euSignInfo != null)
                    FreeSignInfoInternal(euSignInfo, (IntPtr)0);
            }
            return 0;
        }

        /// <summary>
        /// Takes the hash and the previous signature each as either a string or bytes, and passes
        /// both forms of each to EUAppendSignHash, with only the chosen form filled. When both
        /// forms of an input are non-null, the string is used. The output form follows the same
        /// rule: a non-null signString asks for text, otherwise a non-null signBinary asks for
        /// bytes.
        /// </summary>
        private static int AppendSignHashInternal(string hashString, byte[] hashBinary,
            string previousSignString, byte[] previousSignBinary, ref string signString, ref byte[] signBinary)
        {
            EUMarshal euSignStr = null;
            EUMarshal euSignBinary = null;
            try
            {
                // Every slot starts as a default EUMarshal so the native call always receives both
                // the string and the binary arguments for each input. Only the slot picked below
                // is replaced with real data.
                var strHash = new EUMarshal();
                var binHash = new EUMarshal();
                var strPrevSign = new EUMarshal();
                var binPrevSign = new EUMarshal();

                euSignStr = new EUMarshal();
                euSignBinary = new EUMarshal();

                if (hashString != null)
                    strHash = new EUMarshal(hashString, true);
                else if (hashBinary != null)
                    binHash = new EUMarshal(hashBinary);

                if (previousSignString != null)
                    strPrevSign = new EUMarshal(previousSignString, true);
                else if (previousSignBinary != null)
                    binPrevSign = new EUMarshal(previousSignBinary);

                // The incoming content of signString or signBinary is never read; it only selects
                // the output form. For example, any non-null string with a null array gives a
                // string result, and null with any array gives bytes. If both are null, neither
                // ref is assigned, even on success.
                if (signString != null)
                    euSignStr = new EUMarshal(false, (IntPtr)0);
                else if (signBinary != null)
                    euSignBinary = new EUMarshal(true, (IntPtr)0);

                // Each binary pointer travels with its DataLength.
                // euSignBinary.BinaryDataLengthPtr gives the native side a place to report the
                // length of the bytes it produces.
                int res = (int)(IntPtr)EUAppendSignHash(strHash.DataPtr, binHash.DataPtr,
                    binHash.DataLength,
                    strPrevSign.DataPtr, binPrevSign.DataPtr, binPrevSign.DataLength,
                    euSignStr.DataPtr, euSignBinary.DataPtr, euSignBinary.BinaryDataLengthPtr);

                if (res != 0)
                    return res;

                // Output is read back only after a zero result, and only into the ref argument
                // that selected it. The other ref argument keeps the value the caller passed in.
                if (signString != null)
                    signString = euSignStr.GetStringData(true, true);
                else if (signBinary != null)
                    signBinary = euSignBinary.GetBinaryData(true);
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
                // Both output buffers are freed whether the call succeeded, returned an error or
                // threw. The null checks cover an exception raised before they were assigned.
                if (euSignStr != null)
                    euSignStr.FreeData();
                if (euSignBinary != null)
                    euSignBinary.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Uses the same sign-info handling as VerifyFileSpecificInternal, but the inputs are in
        /// memory: a hash and a signature, each given as a string or bytes. signIndex is passed to
        /// EUVerifyHashSpecific as IntPtr. signInfo is filled only when the native result is 0.
        /// </summary>
        private static int VerifyHashSpecificInternal(string hashString, byte[] hashBinary,
            int signIndex, string signString, byte[] signBinary,
            out EU_SIGN_INFO signInfo)
        {
            EUMarshal euSignInfo = null;
            signInfo = new EU_SIGN_INFO { filled = false, intSignInfo = IntPtr.Zero };
            try
            {
                var strHash = new EUMarshal();
                var binHash = new EUMarshal();
                var strSign = new EUMarshal();
                var binSign = new EUMarshal();

                euSignInfo = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);
                System.Runtime.InteropServices.Marshal.WriteInt32(euSignInfo.DataPtr, 0);
                // For both the hash and the signature, the string form takes precedence when both
                // forms are non-null. If both forms are null, the default EUMarshal is passed as
                // is.
                if (hashString != null)
                    strHash = new EUMarshal(hashString, true);
                else if (hashBinary != null)
                    binHash = new EUMarshal(hashBinary);
                if (signString != null)
                    strSign = new EUMarshal(signString, true);
                else if (signBinary != null)
                    binSign = new EUMarshal(signBinary);

                int res = (int)(IntPtr)EUVerifyHashSpecific(strHash.DataPtr,
                    binHash.DataPtr, binHash.DataLength,
                    (IntPtr)signIndex, strSign.DataPtr,
                    binSign.DataPtr, binSign.DataLength,
                    euSignInfo.DataPtr);

                if (res != 0)
                    return res;

                // As in the file variant, clearing euSignInfo hands the buffer to signInfo. A
                // failed or thrown path leaves it set so finally frees it.
                signInfo = new EU_SIGN_INFO(euSignInfo);
                if (signInfo.signInfoPtr != null)
                    euSignInfo = null; // detachment of memory
            }
            catch (EUSignCPException ex)
            {
                return ex.errorCode;
            }
            catch (System.Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (euSignInfo != null)
                    FreeSignInfoInternal(euSignInfo, (IntPtr)0);
            }
            return 0;
        }

        /// <summary>
        /// data is optional. When it is null, encData stays a default EUMarshal, and
        /// EUCreateEmptySign receives that object's pointer and length. The result comes back as
        /// text or bytes depending on which of signString or signBinary is non-null, and neither is
        /// touched when both are null.
        /// </summary>
        private static int CreateEmptySignInternal(byte[] data, ref string signString, ref byte[] signBinary)
        {
            EUMarshal euSignStr = null;
            EUMarshal euSignBinary = null;
            try
            {
                var encData = new EUMarshal();
                if (data != null)
                {
                    encData = new EUMarshal(data);
                }
                
                euSignStr = new EUMarshal();
                euSignBinary = new EUMarshal();

                if (signString != null)
                    euSignStr = new EUMarshal(false, (IntPtr)0);
                else if (signBinary != null)
                    euSignBinary = new EUMarshal(true, (IntPtr)0);

                // The input goes in as a pointer and length pair. The output uses three arguments:
                // a string pointer, a binary pointer, and a pointer for the binary length.
                int res = (int)(IntPtr)EUCreateEmptySign(encData.DataPtr, encData.DataLength,
                    euSignStr.DataPtr, euSignBinary.DataPtr, euSignBinary.BinaryDataLengthPtr);

                if (res != 0)
                    return res;

                if (signString != null)
                    signString = euSignStr.GetStringData(true, true);
                else if (signBinary != null)
                    signBinary = euSignBinary.GetBinaryData(true);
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
                if (euSignStr != null)
                    euSignStr.FreeData();
                if (euSignBinary != null)
                    euSignBinary.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Passes the hash, as string or bytes with the string preferred, to EUCreateSigner. It
        /// returns the signer in the form chosen by the non-null ref argument, following the same
        /// selection and cleanup pattern as AppendSignHashInternal.
        /// </summary>
        private static int CreateSignerInternal(string hashString, byte[] hashBinary,
            ref string signerString, ref byte[] signerBinary)
        {
            EUMarshal euSignerStr = null;
            EUMarshal euSignerBinary = null;
            try
            {
                var strHash = new EUMarshal();
                var binHash = new EUMarshal();

                euSignerStr = new EUMarshal();
                euSignerBinary = new EUMarshal();

                if (hashString != null)
                    strHash = new EUMarshal(hashString, true);
                else if (hashBinary != null)
                    binHash = new EUMarshal(hashBinary);

                if (signerString != null)
                    euSignerStr = new EUMarshal(false, (IntPtr)0);
                else if (signerBinary != null)
                    euSignerBinary = new EUMarshal(true, (IntPtr)0);

                // Both hash forms and both signer output forms are always passed. The unused ones
                // are default EUMarshal objects.
                int res = (int)(IntPtr)EUCreateSigner(strHash.DataPtr,
                    binHash.DataPtr, binHash.DataLength,
                    euSignerStr.DataPtr, euSignerBinary.DataPtr,
                    euSignerBinary.BinaryDataLengthPtr);

                if (res != 0)
                    return res;

                if (signerString != null)
                    signerString = euSignerStr.GetStringData(true, true);
                else if (signerBinary != null)
                    signerBinary = euSignerBinary.GetBinaryData(true);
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
                if (euSignerStr != null)
                    euSignerStr.FreeData();
                if (euSignerBinary != null)
                    euSignerBinary.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Collects three inputs for EUAppendSigner: the signer as string or bytes, an optional
        /// certificate, and the previous signature as string or bytes. It returns the combined
        /// signature in the form chosen by the non-null ref argument.
        /// </summary>
        private static int AppendSignerInternal(string signerString, byte[] signerBinary,
            byte[] certificate, string previousSignString, byte[] previousSignBinary,
            ref string signString, ref byte[] signBinary)
        {
            EUMarshal euSignStr = null;
            EUMarshal euSignBinary = null;
            try
            {
                var strSigner = new EUMarshal();
                var binSigner = new EUMarshal();
                var binCert = new EUMarshal();
                var strPrevSign = new EUMarshal();
                var binPrevSign = new EUMarshal();

                euSignStr = new EUMarshal();
                euSignBinary = new EUMarshal();

                if (signerString != null)
                    strSigner = new EUMarshal(signerString, true);
                else if (signerBinary != null)
                    binSigner = new EUMarshal(signerBinary);

                // The certificate has only a binary form. When it is null, binCert stays default
                // and the native call receives that object's pointer and length.
                if (certificate != null)
                    binCert = new EUMarshal(certificate);

                if (previousSignString != null)
                    strPrevSign = new EUMarshal(previousSignString, true);
                else if (previousSignBinary != null)
                    binPrevSign = new EUMarshal(previousSignBinary);

                if (signString != null)
                    euSignStr = new EUMarshal(false, (IntPtr)0);
                else if (signBinary != null)
                    euSignBinary = new EUMarshal(true, (IntPtr)0);

                // The native argument order is signer, certificate, previous signature, then the
                // three output slots. Each binary pointer is followed by its length.
                int res = (int)(IntPtr)EUAppendSigner(strSigner.DataPtr,
                    binSigner.DataPtr, binSigner.DataLength,
                    binCert.DataPtr, binCert.DataLength,
                    strPrevSign.DataPtr, binPrevSign.DataPtr, binPrevSign.DataLength,
                    euSignStr.DataPtr, euSignBinary.DataPtr, euSignBinary.BinaryDataLengthPtr);

                if (res != 0)
                    return res;

                if (signString != null)
                    signString = euSignStr.GetStringData(true, true);
                else if (signBinary != null)
                    signBinary = euSignBinary.GetBinaryData(true);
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
                if (euSignStr != null)
                    euSignStr.FreeData();
                if (euSignBinary != null)
                    euSignBinary.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Feeds one chunk of data into a signing session identified by context. The call that
        /// starts with context equal to IntPtr.Zero gets back the session handle the native side
        /// writes. Example: a first call with IntPtr.Zero receives a new handle in context; a later
        /// call passes that handle in, and the buffer is not read back, so context keeps the same
        /// value.
        /// </summary>
        private static int SignDataContinueCtxInternal(ref IntPtr context, string dataString, byte[] dataBinary)
        {
            try
            {
                var strData = new EUMarshal();
                // The buffer holds exactly one pointer-sized value: 4 bytes in a 32-bit process, 8
                // in a 64-bit one. EUSignDataContinueCtx gets the address of this slot, not the
                // handle itself, so it can write a handle into it.
                var eucontext = new EUMarshal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr)));

                if (dataString != null)
                {
                    // Data strings are marshalled with false as the second argument, whereas file
                    // names, hashes and signatures in this class use true.
                    strData = new EUMarshal(dataString, false);
                }
                else if (dataBinary != null)
                {
                    strData = new EUMarshal(dataBinary);
                }

                // The caller's current handle is written into the slot before the call, so the
                // native side sees the existing session, or zero on the first chunk.
                System.Runtime.InteropServices.Marshal.WriteIntPtr(eucontext.DataPtr, context);
                int res = (int)(IntPtr)EUSignDataContinueCtx(eucontext.DataPtr, strData.DataPtr,
                    strData.DataLength);
                if (res != 0)
                    return res;

                // The handle is copied out only when the caller started with zero. After a native
                // error or an exception, context keeps its old value.
                if (context == IntPtr.Zero)
                    context = eucontext.GetPointerData(true);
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
        /// Closes a signing session started by SignDataContinueCtxInternal. The handle is passed by
        /// value, with appendCert as 1 or 0. The signature comes back as text or bytes according to
        /// which ref argument is non-null. Both refs stay unchanged when the native result is
        /// nonzero.
        /// </summary>
        private static int SignDataEndCtxInternal(IntPtr context, bool appendCert,
            ref string signString, ref byte[] signBinary)
        {
            EUMarshal euSignStr = null;
            EUMarshal euSignBinary = null;
            try
            {
                euSignStr = new EUMarshal();
                euSignBinary = new EUMarshal();

                if (signString != null)
                    euSignStr = new EUMarshal(false, (IntPtr)0);
                else if (signBinary != null)
                    euSignBinary = new EUMarshal(true, (IntPtr)0);

                // Unlike the continue step, the handle goes directly to EUSignDataEndCtx rather
                // than through a pointer-sized slot.
                int res = (int)(IntPtr)EUSignDataEndCtx(context, appendCert ? 1 : 0,
                    euSignStr.DataPtr, euSignBinary.DataPtr,
                    euSignBinary.BinaryDataLengthPtr);

                if (res != 0)
                {
                    return res;
                }

                if (signString != null)
                    signString = euSignStr.GetStringData(true, true);
                else if (signBinary != null)
                    signBinary = euSignBinary.GetBinaryData(true);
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
                if (euSignStr != null)
                    euSignStr.FreeData();
                else
                    if (euSignBinary != null)
                        euSignBinary.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Opens a verification session from a signature given as a string or bytes, with the
        /// string preferred. The handle the native side writes is returned in context, which is set
        /// to IntPtr.Zero at entry and stays zero on any failure. The handle is then used by
        /// VerifyDataContinueCtxInternal for each chunk and finally by VerifyDataEndCtxInternal.
        /// </summary>
        private static int VerifyDataBeginCtxInternal(string signString, byte[] signBinary,
            out IntPtr context)
        {
            context = IntPtr.Zero;
            try
            {
                var strSign = new EUMarshal();
                var binSign = new EUMarshal();
                var eucontext = new EUMarshal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr)));

                if (signString != null)
                {
                    strSign = new EUMarshal(signString, true);
                }
                else
                    if (signBinary != null)
                {
                    binSign = new EUMarshal(signBinary);
                }

                int res = (int)(IntPtr)EUVerifyDataBeginCtx(strSign.DataPtr, binSign.DataPtr,
                    binSign.DataLength, eucontext.DataPtr);
                if (res != 0)
                    return res;

                // The new handle is read from the pointer-sized slot only after a zero result.
                context = eucontext.GetPointerData(true);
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
        /// Passes one chunk of data, as a string or bytes, to an open verification session. The
        /// handle goes to the native side by value and nothing is returned except the code. When
        /// both data arguments are null, a default EUMarshal is sent.
        /// </summary>
        private static int VerifyDataContinueCtxInternal(IntPtr context,
            string dataString, byte[] dataBinary)
        {
            try
            {
                var strData = new EUMarshal();

                if (dataString != null)
                {
                    strData = new EUMarshal(dataString, false);
                }
                else
                    if (dataBinary != null)
                {
                    strData = new EUMarshal(dataBinary);
                }

                int res = (int)(IntPtr)EUVerifyDataContinueCtx(context, strData.DataPtr,
                    strData.DataLength);
                if (res != 0)
                    return res;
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
        /// Finishes a verification session and fills signInfo from a zero-initialised buffer. It
        /// uses the same ownership handoff as the other verify methods: the buffer moves to
        /// signInfo only on success with a non-null signInfoPtr, and otherwise finally frees it.
        /// </summary>
        private static int VerifyDataEndCtxInternal(IntPtr context, out EU_SIGN_INFO signInfo)
        {
            EUMarshal euSignInfo = null;
            signInfo = new EU_SIGN_INFO { filled = false, intSignInfo = IntPtr.Zero };
            try
            {
                euSignInfo = new EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);
                System.Runtime.InteropServices.Marshal.WriteInt32(euSignInfo.DataPtr, 0);

                int res = (int)(IntPtr)EUVerifyDataEndCtx(context, euSignInfo.DataPtr);
                if (res != 0)
                    return res;

                signInfo = new EU_SIGN_INFO(euSignInfo);
                if (signInfo.signInfoPtr != null)
                    euSignInfo = null; // detachment of memory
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
                if (euSignInfo != null)
                    FreeSignInfoInternal(euSignInfo, (IntPtr)0);
            }
            return 0;
        }

        /// <summary>
        /// Calls EUSignDataRSA once with data given as a string or bytes. appendCert and
        /// externalSign are each reduced to 1 or 0. signedDataString or signedDataBinary receives
        /// the result depending on which is non-null, with the string checked first.
        /// </summary>
        private static int SignDataRSAInternal(string dataString, byte[] dataBinary, bool appendCert,
            bool externalSign, ref string signedDataString, ref byte[] signedDataBinary)
        {
            EUMarshal euSignedDataStr = null;
            EUMarshal euSignedDataBinary = null;
            try
            {
                var strData = new EUMarshal();
                euSignedDataStr = new EUMarshal();
                euSignedDataBinary = new EUMarshal();

                if (dataString != null)
                {
                    strData = new EUMarshal(dataString, false);
                }
                else
                    if (dataBinary != null)
                {
                    strData = new EUMarshal(dataBinary);
                }

                if (signedDataString != null)
                    euSignedDataStr = new EUMarshal(false, (IntPtr)0);
                else
                    if (signedDataBinary != null)
                    euSignedDataBinary = new EUMarshal(true, (IntPtr)0);

                // After the data pointer and length come the two flags, in the order appendCert
                // then externalSign, then the three output slots.
                int res = (int)(IntPtr)EUSignDataRSA(strData.DataPtr,
                    strData.DataLength, appendCert ? 1 : 0, externalSign ? 1 : 0, euSignedDataStr.DataPtr,
                    euSignedDataBinary.DataPtr, euSignedDataBinary.BinaryDataLengthPtr);

                if (res != 0)
                    return res;

                if (signedDataString != null)
                    signedDataString = euSignedDataStr.GetStringData(true, true);
                else
                    if (signedDataBinary != null)
                    signedDataBinary = euSignedDataBinary.GetBinaryData(true);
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
                if (euSignedDataStr != null)
                    euSignedDataStr.FreeData();
                if (euSignedDataBinary != null)
                    euSignedDataBinary.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Passes one chunk of data to EUSignDataRSAContinue. No context is supplied and nothing is
        /// returned but the code, so this method carries no session state of its own between calls.
        /// </summary>
        private static int SignDataRSAContinueInternal(string dataString, byte[] dataBinary)
        {
            try
            {
                var strData = new EUMarshal();

                if (dataString != null)
                {
                    strData = new EUMarshal(dataString, false);
                }
                else
                    if (dataBinary != null)
                {
                    strData = new EUMarshal(dataBinary);
                }

                int res = (int)(IntPtr)EUSignDataRSAContinue(strData.DataPtr, strData.DataLength);
                if (res != 0)
                    return res;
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
        /// Calls EUSignDataRSAEnd with only the appendCert flag and the output slots. Like
        /// SignDataRSAContinueInternal, it passes no handle, and it returns the result in the form
        /// chosen by the non-null ref argument.
        /// </summary>
        private static int SignDataRSAEndInternal(bool appendCert,
            ref string signedDataString, ref byte[] signedDataBinary)
        {
            EUMarshal euSignedDataStr = null;
            EUMarshal euSignedDataBinary = null;
            try
            {
                euSignedDataStr = new EUMarshal();
                euSignedDataBinary = new EUMarshal();

                if (signedDataString != null)
                    euSignedDataStr = new EUMarshal(false, (IntPtr)0);
                else
                    if (signedDataBinary != null)
                    euSignedDataBinary = new EUMarshal(true, (IntPtr)0);

                int res = (int)(IntPtr)EUSignDataRSAEnd(appendCert ? 1 : 0, euSignedDataStr.DataPtr,
                    euSignedDataBinary.DataPtr, euSignedDataBinary.BinaryDataLengthPtr);

                if (res != 0)
                    return res;

                if (signedDataString != null)
                    signedDataString = euSignedDataStr.GetStringData(true, true);
                else
                    if (signedDataBinary != null)
                    signedDataBinary = euSignedDataBinary.GetBinaryData(true);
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
                if (euSignedDataStr != null)
                    euSignedDataStr.FreeData();
                if (euSignedDataBinary != null)
                    euSignedDataBinary.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Works like SignDataContinueCtxInternal but calls EUSignDataRSAContinueCtx. A first call
        /// with context equal to IntPtr.Zero receives the handle written into the pointer-sized
        /// slot. Later calls pass that handle and leave context unchanged.
        /// </summary>
        private static int SignDataRSAContinueCtxInternal(ref IntPtr context, string dataString,
            byte[] dataBinary)
        {
            try
            {
                var strData = new EUMarshal();
                var euContext = new EUMarshal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr)));

                if (dataString != null)
                {
                    strData = new EUMarshal(dataString, false);
                }
                else
                    if (dataBinary != null)
                {
                    strData = new EUMarshal(dataBinary);
                }

                // Writing the current handle before the call lets the native side either continue
                // an existing session or, when it is zero, supply a new one.
                System.Runtime.InteropServices.Marshal.WriteIntPtr(euContext.DataPtr, context);
                int res = (int)(IntPtr)EUSignDataRSAContinueCtx(euContext.DataPtr, strData.DataPtr, strData.DataLength);
                if (res != 0)
                    return res;

                // The slot is read back only when the caller had no handle yet.
                if (context == IntPtr.Zero)
                    context = euContext.GetPointerData(true);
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
        /// Ends a session from SignDataRSAContinueCtxInternal by passing its handle by value with
        /// appendCert as 1 or 0. Output follows the usual rule: a non-null string ref asks for
        /// text, otherwise a non-null byte ref asks for bytes.
        /// </summary>
        private static int SignDataRSAEndCtxInternal(IntPtr context, bool appendCert,
            ref string signedDataString, ref byte[] signedDataBinary)
        {
            EUMarshal euSignedDataStr = null;
            EUMarshal euSignedDataBinary = null;
            try
            {
                euSignedDataStr = new EUMarshal();
                euSignedDataBinary = new EUMarshal();

                if (signedDataString != null)
                    euSignedDataStr = new EUMarshal(false, (IntPtr)0);
                else
                    if (signedDataBinary != null)
                    euSignedDataBinary = new EUMarshal(true, (IntPtr)0);

                int res = (int)(IntPtr)EUSignDataRSAEndCtx(context, appendCert ? 1 : 0,
                    euSignedDataStr.DataPtr, euSignedDataBinary.DataPtr,
                    euSignedDataBinary.BinaryDataLengthPtr);

                if (res != 0)
                    return res;

                if (signedDataString != null)
                    signedDataString = euSignedDataStr.GetStringData(true, true);
                else
                    if (signedDataBinary != null)
                    signedDataBinary = euSignedDataBinary.GetBinaryData(true);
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
                if (euSignedDataStr != null)
                    euSignedDataStr.FreeData();
                else
                    if (euSignedDataBinary != null)
                    euSignedDataBinary.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Marshals the input and output paths and calls EUSignFileRSA with externalSign as 1 or 0.
        /// No data returns to the caller beyond the code.
        /// </summary>
        private static int SignFileRSAInternal(string fileName, string fileNameWithSign, bool externalSign)
        {
            try
            {
                var strFile = new EUMarshal(fileName, true);
                var strSignFile = new EUMarshal(fileNameWithSign, true);
                int res = (int)(IntPtr)EUSignFileRSA(strFile.DataPtr, strSignFile.DataPtr, externalSign ? 1 : 0);

                if (res != 0)
                    return res;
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
        /// Sets oldFormatSign to false at entry, so it stays false on a native error or an
        /// exception. The flag changes only when EUIsOldFormatSign succeeds. The signature may be
        /// given as a string or bytes, with the string preferred.
        /// </summary>
        private static int IsOldFormatSignInternal(string signString, byte[] signBinary, out bool oldFormatSign)
        {
            oldFormatSign = false;
            try
            {
                var strSign = new EUMarshal();
                var binSign = new EUMarshal();
                // The flag buffer is INT_SIZE bytes and is zeroed before the call, so it holds 0
                // unless the native side writes a value.
                var boolSign = new EUMarshal(EUMarshal.INT_SIZE);

                if (signString != null)
                {
                    strSign = new EUMarshal(signString, true);
                }
                else
                    if (signBinary != null)
                {
                    binSign = new EUMarshal(signBinary);
                }

                System.Runtime.InteropServices.Marshal.WriteInt32(boolSign.DataPtr, 0);

                int res = (int)(IntPtr)EUIsOldFormatSign(strSign.DataPtr, binSign.DataPtr,
                    binSign.DataLength, boolSign.DataPtr);
                if (res != 0)
                    return res;

                // The integer the native side wrote is read back as a bool only after a zero
                // result.
                oldFormatSign = boolSign.GetBoolData(true);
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
        /// File-based counterpart of IsOldFormatSignInternal. It uses the same zeroed INT_SIZE flag
        /// buffer and keeps oldFormatSign false on every failing path.
        /// </summary>
        private static int IsOldFormatSignFileInternal(string fileName, out bool oldFormatSign)
        {
            oldFormatSign = false;
            try
            {
                var strFile = new EUMarshal(fileName, true);
                var boolSign = new EUMarshal(EUMarshal.INT_SIZE);
                System.Runtime.InteropServices.Marshal.WriteInt32(boolSign.DataPtr, 0);

                int res = (int)(IntPtr)EUIsOldFormatSignFile(strFile.DataPtr, boolSign.DataPtr);
                if (res != 0)
                    return res;

                oldFormatSign = boolSign.GetBoolData(true);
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
        /// Signs with an explicit private-key context. signAlgo is widened to IntPtr, and the
        /// caller's hashContext is passed through unchanged. privateKeyContext goes both to the
        /// constructor of the output buffer and to EUCtxSignHash. sign stays null unless the native
        /// result is 0, and the output buffer is freed in finally either way.
        /// </summary>
        private static int CtxSignHashInternal(IntPtr privateKeyContext, int signAlgo, IntPtr hashContext,
            bool appendCert, out byte[] sign)
        {
            EUMarshal euSign = null;
            sign = null;
            try
            {
                euSign = new EUMarshal(true, privateKeyContext);
                int res = (int)(IntPtr)EUCtxSignHash(privateKeyContext, (IntPtr)signAlgo, hashContext,
                    appendCert ? 1 : 0, euSign.DataPtr, euSign.BinaryDataLengthPtr);
                if (res != 0)
                    return res;

                // GetBinaryData is called only after success, so a failed call never copies
                // partial output into sign.
                sign = euSign.GetBinaryData(true);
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
                if (euSign != null)
                    euSign.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Accepts the hash value as a string or bytes. When hashString is non-null, it is decoded
        /// with BASE64Decode into hashBinary, replacing whatever bytes the caller passed. A decode
        /// error returns before euSign exists, so finally has nothing to free. sign remains null on
        /// every failing path.
        /// </summary>
        private static int CtxSignHashValueInternal(IntPtr privateKeyContext, int signAlgo,
            string hashString, byte[] hashBinary, bool appendCert, out byte[] sign)
        {
            EUMarshal euSign = null;
            sign = null;
            try 
            { 
                int res;
                if (hashString != null)
                {
                    res = BASE64Decode(hashString, out hashBinary);
                    if (res != 0)
                        return res;
                }
                // From here on, only the binary form reaches EUCtxSignHashValue, whichever form
                // the caller supplied.
                var binHash = new EUMarshal(hashBinary);
                euSign = new EUMarshal(true, privateKeyContext);
                res = (int)(IntPtr)EUCtxSignHashValue(privateKeyContext, (IntPtr)signAlgo,
                    binHash.DataPtr, binHash.DataLength, appendCert ? 1 : 0,
                    euSign.DataPtr, euSign.BinaryDataLengthPtr);

                if (res != 0)
                    return res;

                sign = euSign.GetBinaryData(true);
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
                if (euSign != null)
                    euSign.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Signs the given data, as a string or bytes, with an explicit private-key context through
        /// EUCtxSignData. external and appendCert are each reduced to 1 or 0, in that argument
        /// order. The signature comes back only as bytes, in sign, which stays null unless the
        /// native result is 0.
        /// </summary>
        private static int CtxSignDataInternal(IntPtr privateKeyContext, int signAlgo,
            string dataString, byte[] dataBinary, bool external, bool appendCert, out byte[] sign)
        {
            EUMarshal euSign = null;
            sign = null;
            try
            {
                int res;
                var binData = new EUMarshal();
                if (dataString != null)
                    binData = new EUMarshal(dataString, false);
                else
                    if (dataBinary != null)
                    binData = new EUMarshal(dataBinary);
                euSign = new EUMarshal(true, privateKeyContext);
                res = (int)(IntPtr)EUCtxSignData(privateKeyContext, (IntPtr)signAlgo,
                    binData.DataPtr, binData.DataLength, external ? 1 : 0, appendCert ? 1 : 0,
                    euSign.DataPtr, euSign.BinaryDataLengthPtr);
                if (res != 0)
                    return res;

                sign = euSign.GetBinaryData(true);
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
                if (euSign != null)
                    euSign.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Marshals both paths and calls EUCtxSignFile with the private-key context, signAlgo as
        /// IntPtr, and the two flags as 1 or 0. The native argument order puts the input file
        /// before the flags and the output file last.
        /// </summary>
        private static int CtxSignFileInternal(IntPtr privateKeyContext, int signAlgo,
            string inputFile, bool external, bool appendCert, string outputFile)
        {
            try
            {
                var strInputFile = new EUMarshal(inputFile, true);
                var strOutputFile = new EUMarshal(outputFile, true);
                int res = (int)(IntPtr)EUCtxSignFile(privateKeyContext, (IntPtr)signAlgo,
                    strInputFile.DataPtr, external ? 1 : 0, appendCert ? 1 : 0, strOutputFile.DataPtr);
                if (res != 0)
                    return res;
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
        /// Takes the signature as a string or bytes. A non-null signString is first decoded with
        /// BASE64Decode into signBinary, and a decode error is returned as is. isAlreadySigned is
        /// false at entry and is set only from the flag read after EUCtxIsAlreadySigned returns 0.
        /// </summary>
        private static int CtxIsAlreadySignedInternal(IntPtr privateKeyContext, int signAlgo,
            string signString, byte[] signBinary, out bool isAlreadySigned)
        {
            isAlreadySigned = false;
            try
            {
                int res;
                if (signString != null)
                {
                    res = BASE64Decode(signString, out signBinary);
                    if (res != 0)
                        return res;
                }

                var binSign = new EUMarshal(signBinary);
                var boolSign = new EUMarshal(EUMarshal.INT_SIZE);

                res = (int)(IntPtr)EUCtxIsAlreadySigned(privateKeyContext, (IntPtr)signAlgo,
                    binSign.DataPtr, binSign.DataLength, boolSign.DataPtr);

                if (res != 0)
                    return res;
                // The native side reports the answer through the INT_SIZE buffer. GetBoolData
                // converts it, and it is read only after a zero result.
                isAlreadySigned = boolSign.GetBoolData(true);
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

        #endregion
    }
}
