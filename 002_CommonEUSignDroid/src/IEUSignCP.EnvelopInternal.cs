/*
 * Wraps the native enveloping routines so callers can encrypt data or files for one or more
 * recipients, decrypt them, and inspect an envelope's sender, recipients and receiver
 * certificates. Most methods marshal their managed arguments into EUMarshal blocks, call one
 * native entry point, and read outputs back only when that call returned 0. The int-returning
 * methods report errors as codes. In most of them a nonzero native result is returned unchanged,
 * an EUSignCPException yields its errorCode, and any other exception yields EU_ERROR_UNKNOWN.
 * Several methods use an EUCtx entry point when a non-zero context is given and the global one
 * otherwise. Native output blocks are released in finally blocks unless ownership has moved to a
 * returned structure.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.EUSignDroid
{
    public partial class IEUSignCP
    {
        /// <summary>
        /// Reads sender info for an enveloped file, for the recipient whose certificate bytes are
        /// given: the dynamic-key flag, the certificate info and, on request, the certificate
        /// bytes. The caller asks for the bytes by passing a non-null array in certificate. With a
        /// null array no certificate output block is allocated and the array stays null. Returns 0
        /// or an error code.
        /// </summary>
        private static int GetFileSenderInfoInternal(
            string envelopedFileName,
            byte[] recipientCert,
            out Boolean dynamicKey,
            out EU_CERT_INFO_EX info,
            ref byte[] certificate,
            IntPtr context = default(IntPtr))
        {
            // Declared outside try so the finally block can release them even when construction or
            // the native call fails part way.
            EUMarshal intInfo = null;
            EUMarshal binInfo = null;
            // Out values are set before any work, so every early return leaves them defined: an
            // empty info and dynamicKey false.
            info = new EU_CERT_INFO_EX();
            dynamicKey = false;
            try
            {
                Int32 RetVal;
                EUMarshal envFileName = new EUMarshal(envelopedFileName, true);
                EUMarshal recipCert = new EUMarshal(recipientCert);
                // An int-sized buffer that the native call fills with the dynamic-key flag.
                EUMarshal dynKey = new EUMarshal(EUMarshal.INT_SIZE);
                // Pointer-sized slot that receives the address of a native certificate info
                // structure.
                intInfo = new EUMarshal(
                    Marshal.SizeOf(typeof(System.IntPtr)));
                // Written as zero so the release in finally sees a null pointer when the native
                // call wrote nothing.
                Marshal.WriteIntPtr(intInfo.DataPtr, System.IntPtr.Zero);
                // A default block is passed when no certificate was requested; otherwise it is
                // replaced by a binary output block bound to the same context.
                binInfo = new EUMarshal();
                if (null != certificate)
                    binInfo = new EUMarshal(true, context);
                // A non-zero context selects the EUCtx variant, which takes the context as its
                // first argument; otherwise the global variant gets the same remaining arguments.
                if (context != System.IntPtr.Zero)
                {
                    RetVal = (int)EUCtxGetFileSenderInfo(
                        context,
                        envFileName.DataPtr,
                        recipCert.DataPtr,
                        recipCert.DataLength,
                        dynKey.DataPtr,
                        intInfo.DataPtr,
                        binInfo.DataPtr,
                        binInfo.BinaryDataLengthPtr);
                    // Returning here still runs finally, which releases intInfo and binInfo, and
                    // the out values keep their defaults.
                    if (0 != RetVal) return RetVal;

                }
                else
                {
                    // Global variant: identical arguments without the context.
                    RetVal = (int)EUGetFileSenderInfo(
                        envFileName.DataPtr,
                        recipCert.DataPtr,
                        recipCert.DataLength,
                        dynKey.DataPtr,
                        intInfo.DataPtr,
                        binInfo.DataPtr,
                        binInfo.BinaryDataLengthPtr);
                    if (0 != RetVal) return RetVal;
                }
                // Outputs are read only after a 0 result, inside try, so this happens before
                // finally releases intInfo and binInfo.
                dynamicKey = dynKey.GetBoolData(true);
                info = new EU_CERT_INFO_EX(intInfo.GetPointerData(true));
                // Only a caller that passed a non-null array gets it replaced with the returned
                // certificate bytes.
                if (null != certificate)
                    certificate = binInfo.GetBinaryData(true);
            }
            catch (EUSignCPException ex)
            {
                // An EUSignCPException from any step returns its own code; other exceptions fall
                // through to EU_ERROR_UNKNOWN below.
                return ex.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // Runs on success, failure and early return alike; the binary block is freed only
                // after its bytes were read out above.
                FreeCertInfoInternalEx(intInfo, context);
                if (null != binInfo)
                    binInfo.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Counts the recipients of an envelope given either as a string or as bytes; when both are
        /// supplied the string wins in both branches. Example: with a context and
        /// envelopedDataString set, the string is BASE64-decoded into envelopedDataBinary, and the
        /// decoded bytes are what the native call sees. The caller's array is untouched because the
        /// parameter is passed by value.
        /// </summary>
        private static int GetRecipientsCountInternal(
            string envelopedDataString,
            byte[] envelopedDataBinary,
            out int count,
            IntPtr context = default(IntPtr))
        {
            // count stays 0 on every failure path.
            count = 0;
            try
            {
                int RetVal;
                // Default blocks stand for an absent input; only the one matching the supplied
                // form is replaced.
                EUMarshal envDataStr = new EUMarshal();
                EUMarshal envDataBin = new EUMarshal();
                EUMarshal cnt = new EUMarshal(EUMarshal.INT_SIZE);
                if (context != System.IntPtr.Zero)
                {
                    // The EUCtx variant takes only bytes and a length, so a string input is
                    // decoded first; a decode error is returned unchanged.
                    if (null != envelopedDataString)
                    {
                        RetVal = BASE64Decode(
                            envelopedDataString,
                            out envelopedDataBinary);
                        if (0 != RetVal) return RetVal;
                    }
                    // If neither input was given, the default block's pointer and length go to the
                    // native call.
                    if (null != envelopedDataBinary)
                        envDataBin = new EUMarshal(envelopedDataBinary);
                    // Context call: the bytes, their length, and the int slot that receives the
                    // count.
                    RetVal = (int)EUCtxGetRecipientsCount(
                        context,
                        envDataBin.DataPtr,
                        envDataBin.DataLength,
                        cnt.DataPtr);
                    if (0 != RetVal)
                        return RetVal;
                }
                else
                {
                    // The global variant accepts either form directly, so no decoding is done
                    // here. Because of the else-if, the bytes are ignored whenever a string is
                    // present.
                    if (null != envelopedDataString)
                        envDataStr = new EUMarshal(
                            envelopedDataString,
                            true);
                    else if (null != envelopedDataBinary)
                        envDataBin = new EUMarshal(envelopedDataBinary);
                    RetVal = (int)EUGetRecipientsCount(
                        envDataStr.DataPtr,
                        envDataBin.DataPtr,
                        envDataBin.DataLength,
                        cnt.DataPtr);
                    if (0 != RetVal)
                        return RetVal;
                }
                // Read only after a 0 result.
                count = cnt.GetIntData(true);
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
        /// File form of the recipient count: the native call reads the envelope from the named
        /// file, through the context variant when a context is given.
        /// </summary>
        private static int GetFileRecipientsCountInternal(
            string envelopedFile,
            out int count,
            IntPtr context = default(IntPtr))
        {
            // count stays 0 unless the native call succeeds.
            count = 0;
            try
            {
                int RetVal;
                EUMarshal fileName = new EUMarshal(
                    envelopedFile,
                    true);
                EUMarshal cnt = new EUMarshal(EUMarshal.INT_SIZE);
                if (context != System.IntPtr.Zero)
                {
                    RetVal = (int)EUCtxGetFileRecipientsCount(
                        context, 
                        fileName.DataPtr, 
                        cnt.DataPtr);
                    if (0 != RetVal)
                        return RetVal;
                }
                else
                {
                    // Global variant: same file name and count slot, no context.
                    RetVal = (int)EUGetFileRecipientsCount(
                        fileName.DataPtr,
                        cnt.DataPtr);
                    if (0 != RetVal)
                        return RetVal;
                }
                count = cnt.GetIntData(true);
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
        /// Reads the recipient entry selected by recipientIndex: its info type and the issuer,
        /// serial and key ID strings. Input handling matches GetRecipientsCountInternal. With a
        /// context a string is BASE64-decoded first, without one it is passed straight through, and
        /// in both branches a string takes precedence over bytes.
        /// </summary>
        private static int GetRecipientInfoInternal(
            int recipientIndex,
            string envelopedDataString,
            byte[] envelopedDataBinary,
            out int recipientInfoType,
            out string recipientIssuer,
            out string recipientSerial,
            out string recipientKeyID,
            IntPtr context = default(IntPtr))
        {
            // Declared outside try so finally can free the three string outputs on any exit.
            EUMarshal recip = null, issuer = null, serial = null,
                keyID = null; ;
            // Outputs are cleared up front, so on failure the caller sees type 0 and null strings.
            recipientInfoType = 0;
            recipientIssuer = null;
            recipientSerial = null;
            recipientKeyID = null;
            try
            {
                int RetVal;
                EUMarshal envDataStr = new EUMarshal();
                EUMarshal envDataBin = new EUMarshal();
                // An int-sized slot for the info type.
                recip = new EUMarshal(Marshal.SizeOf(typeof(int)));
                // String output blocks bound to the same context as the call; finally frees each
                // of them.
                issuer = new EUMarshal(false, context);
                serial = new EUMarshal(false, context);
                keyID = new EUMarshal(false, context);
                if (context != IntPtr.Zero)
                {
                    // The EUCtx call takes only bytes, so a string envelope is decoded first and
                    // any decode error is returned as is.
                    if (null != envelopedDataString)
                    {
                        RetVal = BASE64Decode(
                            envelopedDataString,
                            out envelopedDataBinary);
                        if (0 != RetVal) return RetVal;
                    }
                    if (null != envelopedDataBinary)
                        envDataBin = new EUMarshal(envelopedDataBinary);
                    // The index is widened to IntPtr for the native signature; for example, index
                    // 2 is passed as an IntPtr holding 2.
                    RetVal = (int)EUCtxGetRecipientInfo(
                        context,
                        (IntPtr)recipientIndex,
                        envDataBin.DataPtr,
                        envDataBin.DataLength,
                        recip.DataPtr,
                        issuer.DataPtr,
                        serial.DataPtr,
                        keyID.DataPtr);
                    if (0 != RetVal)
                        return RetVal;
                }
                else
                {
                    if (null != envelopedDataString)
                        envDataStr = new EUMarshal(
                            envelopedDataString,
                            true);
                    else if (null != envelopedDataBinary)
                        envDataBin = new EUMarshal(envelopedDataBinary);
                    // Global variant: the string and byte inputs are passed side by side, and the
                    // unused one is a default block.
                    RetVal = (int)EUGetRecipientInfo(
                        (IntPtr)recipientIndex,
                        envDataStr.DataPtr,
                        envDataBin.DataPtr,
                        envDataBin.DataLength,
                        recip.DataPtr,
                        issuer.DataPtr,
                        serial.DataPtr,
                        keyID.DataPtr);
                    if (0 != RetVal)
                        return RetVal;
                }
                // All four outputs are read only after a 0 result, and before finally frees the
                // string blocks.
                recipientInfoType = recip.GetIntData(true);
                recipientIssuer = issuer.GetStringData(true, true);
                recipientSerial = serial.GetStringData(true, true);
                recipientKeyID = keyID.GetStringData(true, true);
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
                // Null checks cover an exception thrown before a block was created.
                if (null != issuer)
                    issuer.FreeData();
                if (null != serial)
                    serial.FreeData();
                if (null != keyID)
                    keyID.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// File form of GetRecipientInfoInternal, with the same outputs and cleanup; the native
        /// call reads the envelope from envelopedFileName.
        /// </summary>
        private static int GetFileRecipientInfoInternal(
            int recipientIndex,
            string envelopedFileName,
            out int recipientInfoType,
            out string recipientIssuer,
            out string recipientSerial,
            out string recipientKeyID,
            IntPtr context = default(IntPtr))
        {
            EUMarshal recip = null, issuer = null, serial = null, keyID = null;
            // Cleared before the try so any failure returns type 0 and null strings.
            recipientInfoType = 0;
            recipientIssuer = null;
            recipientSerial = null;
            recipientKeyID = null;
            try
            {
                int RetVal;
                EUMarshal fileName = new EUMarshal();
                recip = new EUMarshal(Marshal.SizeOf(typeof(int)));
                issuer = new EUMarshal(false, context);
                serial = new EUMarshal(false, context);
                keyID = new EUMarshal(false, context);
                fileName = new EUMarshal(envelopedFileName, true);
                // Context selects the EUCtx entry point; both variants take the index as an
                // IntPtr.
                if (context != System.IntPtr.Zero)
                {
                    RetVal = (int)EUCtxGetFileRecipientInfo(
                        context,
                        (IntPtr)recipientIndex,
                        fileName.DataPtr,
                        recip.DataPtr,
                        issuer.DataPtr,
                        serial.DataPtr,
                        keyID.DataPtr);
                    if (0 != RetVal)
                        return RetVal;
                }
                else
                {
                    RetVal = (int)EUGetFileRecipientInfo(
                        (IntPtr)recipientIndex,
                        fileName.DataPtr,
                        recip.DataPtr,
                        issuer.DataPtr,
                        serial.DataPtr,
                        keyID.DataPtr);
                    if (0 != RetVal)
                        return RetVal;
                }
                // Read only on success; the string blocks are freed in finally after this.
                recipientInfoType = recip.GetIntData(true);
                recipientIssuer = issuer.GetStringData(true, true);
                recipientSerial = serial.GetStringData(true, true);
                recipientKeyID = keyID.GetStringData(true, true);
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
                if (null != issuer)
                    issuer.FreeData();
                if (null != serial)
                    serial.FreeData();
                if (null != keyID)
                    keyID.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Encrypts data for one recipient named by certificate issuer and serial, and signs it as
        /// well when signData is true. Input is dataString if non-null, else dataBinary. A non-null
        /// envelopedDataString requests a string result; otherwise a non-null envelopedDataBinary
        /// requests bytes. Only the chosen ref argument is overwritten.
        /// </summary>
        private static int EnvelopDataInternal(
            string recipientCertIssuer,
            string recipientCertSerial,
            Boolean signData,
            string dataString,
            byte[] dataBinary,
            ref string envelopedDataString,
            ref byte[] envelopedDataBinary)
        {
            // Kept outside try so finally can free the data and output blocks on every exit.
            EUMarshal data = null, envDataStr = null, envDataBin = null;
            try
            {
                EUMarshal recipCertIssuer = new EUMarshal(
                    recipientCertIssuer, true);
                int RetVal;
                EUMarshal recipCertSerial = new EUMarshal(
                    recipientCertSerial, true);
                // Defaults stand for an input that was not supplied; if both data inputs are null,
                // the native call receives the default block.
                data = new EUMarshal();
                envDataStr = new EUMarshal();
                envDataBin = new EUMarshal();
                if (null != dataString)
                    data = new EUMarshal(dataString, false);
                else if (null != dataBinary)
                    data = new EUMarshal(dataBinary);
                // The output block follows the request: a string output block or a binary output
                // block, both with a zero context because this call has no context variant.
                if (null != envelopedDataString)
                    envDataStr = new EUMarshal(false, (IntPtr)0);
                else if (null != envelopedDataBinary)
                    envDataBin = new EUMarshal(true, (IntPtr)0);
                // signData is passed as 1 or 0; for binary output the block's BinaryDataLengthPtr
                // is passed alongside its data pointer.
                RetVal = (int)EUEnvelopData(
                    recipCertIssuer.DataPtr,
                    recipCertSerial.DataPtr,
                    signData ? 1 : 0,
                    data.DataPtr,
                    data.DataLength,
                    envDataStr.DataPtr,
                    envDataBin.DataPtr,
                    envDataBin.BinaryDataLengthPtr);
                // On failure the ref arguments are left exactly as the caller passed them.
                if (0 != RetVal) return RetVal;
                // Same precedence as the request: the string result is taken if a string was asked
                // for, else the bytes.
                if (null != envelopedDataString)
                    envelopedDataString = envDataStr.GetStringData(true, true);
                else if (null != envelopedDataBinary)
                    envelopedDataBinary = envDataBin.GetBinaryData(true);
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
                if (null != data)
                    data.FreeData();
                if (null != envDataStr)
                    envDataStr.FreeData();
                if (null != envDataBin)
                    envDataBin.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Same flow as EnvelopDataInternal, but the caller also chooses the content encryption
        /// algorithm, which is passed to EUEnvelopDataRSA as its enum value widened to IntPtr.
        /// </summary>
        private static int EnvelopDataRSAInternal(
            EU_CONTENT_ENC_ALGO_TYPE algo,
            string recipientCertIssuer,
            string recipientCertSerial,
            Boolean signData,
            string dataString,
            byte[] dataBinary,
            ref string envelopedDataString,
            ref byte[] envelopedDataBinary)
        {
            EUMarshal envDataStr = null, envDataBin = null;
            try
            {
                int RetVal;
                EUMarshal recipCertIssuer = new EUMarshal(
                    recipientCertIssuer, true);
                EUMarshal recipCertSerial = new EUMarshal(
                    recipientCertSerial, true);
                EUMarshal data = new EUMarshal();
                envDataStr = new EUMarshal();
                envDataBin = new EUMarshal();
                if (null != dataString)
                    data = new EUMarshal(dataString, false);
                else if (null != dataBinary)
                    data = new EUMarshal(dataBinary);
                if (null != envelopedDataString)
                    envDataStr = new EUMarshal(false, (IntPtr)0);
                else if (null != envelopedDataBinary)
                    envDataBin = new EUMarshal(true, (IntPtr)0);
                // The enum is cast to int first and then to IntPtr to match the native parameter
                // type.
                RetVal = (int)EUEnvelopDataRSA(
                    (IntPtr)(int)algo,
                    recipCertIssuer.DataPtr,
                    recipCertSerial.DataPtr,
                    signData ? 1 : 0,
                    data.DataPtr,
                    data.DataLength,
                    envDataStr.DataPtr,
                    envDataBin.DataPtr,
                    envDataBin.BinaryDataLengthPtr);
                // A nonzero result returns before any ref argument is touched; finally still frees
                // the output blocks.
                if (0 != RetVal) return RetVal;
                if (null != envelopedDataString)
                    envelopedDataString = envDataStr.GetStringData(true, true);
                else if (null != envelopedDataBinary)
                    envelopedDataBinary = envDataBin.GetBinaryData(true);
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
                if (null != envDataStr)
                    envDataStr.FreeData();
                if (null != envDataBin)
                    envDataBin.FreeData();
            }
            return 0;
        }


        /// <summary>
        /// Decrypts an envelope given as a string or bytes and returns the plain bytes and sender
        /// information. The sender block is allocated here. Ownership moves to the returned
        /// EU_SENDER_INFO when it holds a non-null senderInfoPtr; otherwise finally releases the
        /// block through FreeSenderInfoInternal.
        /// </summary>
        private static int DevelopDataInternal(
            string envelopedDataString,
            byte[] envelopedDataBinary,
            out byte[] data,
            out EU_SENDER_INFO senderInfo)
        {
            EUMarshal envDataStr = null, envDataBin = null,
                dataBin = null, senderInfoM = null;
            // senderInfo starts as an unfilled structure with no pointers, which is what the
            // caller gets on any failure.
            senderInfo = new EU_SENDER_INFO();
            senderInfo.filled = false;
            senderInfo.intSenderInfo = IntPtr.Zero;
            senderInfo.senderInfoPtr = null;
            data = null;
            try
            {
                int RetVal;
                envDataStr = new EUMarshal();
                envDataBin = new EUMarshal();
                // Binary output block for the decrypted content, freed in finally after its bytes
                // are read.
                dataBin = new EUMarshal(true, (IntPtr)0);
                // Fixed-size block that the native call fills with sender details. Its first
                // 32-bit word is cleared so it holds a known value before the call and before any
                // release in finally.
                senderInfoM = new EUMarshal(EUMarshal.EU_SENDER_INFO_SIZE);
                Marshal.WriteInt32(senderInfoM.DataPtr, 0);
                // String input wins over bytes; with neither, the default blocks are passed.
                if (null != envelopedDataString)
                    envDataStr = new EUMarshal(envelopedDataString, true);
                else if (null != envelopedDataBinary)
                    envDataBin = new EUMarshal(envelopedDataBinary);
                RetVal = (int)EUDevelopData(
                    envDataStr.DataPtr,
                    envDataBin.DataPtr,
                    envDataBin.DataLength,
                    dataBin.DataPtr,
                    dataBin.BinaryDataLengthPtr,
                    senderInfoM.DataPtr);
                if (0 != RetVal) return RetVal;
                // Wraps the filled block. When the wrapper holds senderInfoPtr, the local is
                // cleared so finally does not free memory that the returned structure now holds.
                senderInfo = new EU_SENDER_INFO(senderInfoM);
                if (null != senderInfo.senderInfoPtr)
                    senderInfoM = null;
                // The plain bytes are read here, before finally frees dataBin.
                data = dataBin.GetBinaryData(true);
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
                if (null != envDataStr)
                    envDataStr.FreeData();
                if (null != envDataBin)
                    envDataBin.FreeData();
                // Reached on failure paths too, and when the wrapper took no pointer;
                // FreeSenderInfoInternal is given a zero context.
                if (null != senderInfoM)
                    FreeSenderInfoInternal(senderInfoM, (IntPtr)0);
                if (null != dataBin)
                    dataBin.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Envelops the file at fileName into envelopedFileName for one recipient named by issuer
        /// and serial, optionally signed. Only strings are marshalled and nothing is read back, so
        /// the method just reports the native result.
        /// </summary>
        private static int EnvelopFileInternal(
            string recipientCertIssuer,
            string recipientCertSerial,
            Boolean signData,
            string fileName,
            string envelopedFileName)
        {
            try
            {
                EUMarshal recipCertIssuer = new EUMarshal(
                    recipientCertIssuer, true);
                int RetVal;
                EUMarshal recipCertSerial = new EUMarshal(
                    recipientCertSerial, true);
                EUMarshal rawFileName = new EUMarshal(fileName, true);
                EUMarshal envFileName = new EUMarshal(
                    envelopedFileName, true);
                // signData maps to 1 or 0; the source path comes before the destination path.
                RetVal = (int)EUEnvelopFile(
                    recipCertIssuer.DataPtr,
                    recipCertSerial.DataPtr,
                    signData ? 1 : 0,
                    rawFileName.DataPtr,
                    envFileName.DataPtr);
                if (0 != RetVal)
                    return RetVal;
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
        /// RSA form of EnvelopFileInternal with an extra content encryption algorithm, passed as
        /// its enum value widened to IntPtr.
        /// </summary>
        private static int EnvelopFileRSAInternal(
            EU_CONTENT_ENC_ALGO_TYPE algo,
            string recipientCertIssuer,
            string recipientCertSerial,
            Boolean signData,
            string fileName,
            string envelopedFileName)
        {
            try
            {
                int RetVal;
                EUMarshal recipCertIssuer = new EUMarshal(
                    recipientCertIssuer, true);
                EUMarshal recipCertSerial = new EUMarshal(
                    recipientCertSerial, true);
                EUMarshal rawFileName = new EUMarshal(fileName, true);
                EUMarshal envFileName = new EUMarshal(
                    envelopedFileName, true);
                // A nonzero code is returned directly; there is nothing to read back on success.
                RetVal = (int)EUEnvelopFileRSA(
                    (IntPtr)(int)algo,
                    recipCertIssuer.DataPtr,
                    recipCertSerial.DataPtr,
                    signData ? 1 : 0,
                    rawFileName.DataPtr,
                    envFileName.DataPtr);
                if (0 != RetVal)
                    return RetVal;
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
        /// Decrypts envelopedFileName into fileName and returns sender information; the native call
        /// takes the enveloped file first and the output file second. Sender-info handling and
        /// ownership match DevelopDataInternal.
        /// </summary>
        private static int DevelopFileInternal(
            string envelopedFileName,
            string fileName,
            out EU_SENDER_INFO senderInfo)
        {
            EUMarshal senderInfoM = null;
            // On any failure the caller gets this unfilled structure with no pointers.
            senderInfo = new EU_SENDER_INFO();
            senderInfo.filled = false;
            senderInfo.intSenderInfo = IntPtr.Zero;
            senderInfo.senderInfoPtr = null;
            try
            {
                int RetVal;
                EUMarshal rawFileName = new EUMarshal(fileName, true);
                EUMarshal envFileName = new EUMarshal(
                    envelopedFileName, true);
                senderInfoM = new EUMarshal(EUMarshal.EU_SENDER_INFO_SIZE);
                // First word cleared before the call, as in DevelopDataInternal, because finally
                // may release the block even when the call fails.
                Marshal.WriteInt32(senderInfoM.DataPtr, 0);
                RetVal = (int)EUDevelopFile(
                    envFileName.DataPtr,
                    rawFileName.DataPtr,
                    senderInfoM.DataPtr);
                if (0 != RetVal)
                    return RetVal;
                // Ownership of the sender block moves to senderInfo when it carries a
                // senderInfoPtr, and the local is cleared so finally leaves it alone.
                senderInfo = new EU_SENDER_INFO(senderInfoM);
                if (null != senderInfo.senderInfoPtr)
                    senderInfoM = null;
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
                if (null != senderInfoM)
                    FreeSenderInfoInternal(senderInfoM, (IntPtr)0);
            }
            return 0;
        }

        /// <summary>
        /// Envelops data for a recipient given by certificate bytes rather than issuer and serial,
        /// with no signing option. Input and output selection follow EnvelopDataInternal. String
        /// input comes before bytes, and the result is a string if envelopedDataString is non-null,
        /// else bytes if envelopedDataBinary is non-null.
        /// </summary>
        private static int RawEnvelopDataInternal(
            byte[] recipientCert,
            string dataString,
            byte[] dataBinary,
            ref string envelopedDataString,
            ref byte[] envelopedDataBinary)
        {
            EUMarshal envDataStr = null, envDataBin = null;
            try
            {
                int RetVal;
                // Certificate bytes and their length are passed together to the native call.
                EUMarshal cert = new EUMarshal(recipientCert);
                EUMarshal data = new EUMarshal();
                envDataStr = new EUMarshal();
                envDataBin = new EUMarshal();
                if (null != dataString)
                    data = new EUMarshal(dataString, false);
                else if (null != dataBinary)
                    data = new EUMarshal(dataBinary);
                if (null != envelopedDataString)
                    envDataStr = new EUMarshal(false, (IntPtr)0);
                else if (null != envelopedDataBinary)
                    envDataBin = new EUMarshal(true, (IntPtr)0);
                RetVal = (int)EURawEnvelopData(
                    cert.DataPtr,
                    cert.DataLength,
                    data.DataPtr,
                    data.DataLength,
                    envDataStr.DataPtr,
                    envDataBin.DataPtr,
                    envDataBin.BinaryDataLengthPtr);
                // On failure both ref arguments keep the caller's values.
                if (0 != RetVal) return RetVal;
                if (null != envelopedDataString)
                    envelopedDataString = envDataStr.GetStringData(true, true);
                else if (null != envelopedDataBinary)
                    envelopedDataBinary = envDataBin.GetBinaryData(true);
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
                if (null != envDataStr)
                    envDataStr.FreeData();
                if (null != envDataBin)
                    envDataBin.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Decrypts an envelope made for a raw certificate, given as a string or bytes. Its outputs
        /// and sender-info ownership rules match DevelopDataInternal; only the native entry point
        /// differs.
        /// </summary>
        private static int RawDevelopDataInternal(
            string envelopedDataString,
            byte[] envelopedDataBinary,
            out byte[] data,
            out EU_SENDER_INFO senderInfo)
        {
            EUMarshal dataBin = null, senderInfoM = null;
            senderInfo = new EU_SENDER_INFO();
            senderInfo.filled = false;
            senderInfo.intSenderInfo = IntPtr.Zero;
            senderInfo.senderInfoPtr = null;
            data = null;
            try
            {
                int RetVal;
                EUMarshal envDataStr = new EUMarshal();
                EUMarshal envDataBin = new EUMarshal();
                dataBin = new EUMarshal(true, (IntPtr)0);
                senderInfoM = new EUMarshal(EUMarshal.EU_SENDER_INFO_SIZE);
                Marshal.WriteInt32(senderInfoM.DataPtr, 0);
                if (null != envelopedDataString)
                    envDataStr = new EUMarshal(envelopedDataString, true);
                else if (null != envelopedDataBinary)
                    envDataBin = new EUMarshal(envelopedDataBinary);
                RetVal = (int)EURawDevelopData(
                    envDataStr.DataPtr,
                    envDataBin.DataPtr,
                    envDataBin.DataLength,
                    dataBin.DataPtr,
                    dataBin.BinaryDataLengthPtr,
                    senderInfoM.DataPtr);
                if (0 != RetVal) return RetVal;
                // When senderInfoPtr is set the block belongs to the returned structure, so the
                // local is cleared to skip the release in finally.
                senderInfo = new EU_SENDER_INFO(senderInfoM);
                if (null != senderInfo.senderInfoPtr)
                    senderInfoM = null;
                data = dataBin.GetBinaryData(true);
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
                if (null != senderInfoM)
                    FreeSenderInfoInternal(senderInfoM, (IntPtr)0);
                if (null != dataBin)
                    dataBin.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Checks whether bytes form an enveloped message. The native result is a yes/no value, not
        /// an error code: any nonzero result sets isEnvelopedData to true, and the method itself
        /// returns 0 unless an exception occurs.
        /// </summary>
        private static int IsEnvelopedDataInternal(
            byte[] data,
            out bool isEnvelopedData)
        {
            isEnvelopedData = false;
            try
            {
                int RetVal;
                EUMarshal dataBin = new EUMarshal(data);
                RetVal = EUIsEnvelopedData(dataBin.DataPtr, dataBin.DataLength);
                // For example, a native result of 1 gives true and 0 gives false; no native error
                // code is reported by this method.
                isEnvelopedData = RetVal != 0;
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
        /// File form of IsEnvelopedDataInternal: the native call examines the named file, and a
        /// nonzero result means true.
        /// </summary>
        private static int IsEnvelopedFileInternal(
            string fileName,
            out bool isEnvelopedData)
        {
            isEnvelopedData = false;
            try
            {
                EUMarshal fileNameM = new EUMarshal(fileName, true);
                int RetVal = EUIsEnvelopedFile(fileNameM.DataPtr);
                isEnvelopedData = RetVal != 0;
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
        /// Releases a receivers-certificate list whose address is stored in the given block. A zero
        /// address means nothing was returned, so nothing is freed. Any exception is swallowed, so
        /// a call from a finally block cannot replace the caller's return code.
        /// </summary>
        private static void FreeReceiversCertificatesInternal(
            EUMarshal receiversCertificates)
        {
            try
            {
                // Reads the address stored in the pointer-sized slot.
                IntPtr certPtr = receiversCertificates.GetPointerData(true);
                if (certPtr == System.IntPtr.Zero)
                    return;
                EUFreeReceiversCertificates(certPtr);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lists receiver certificates as an array of EU_CERT_INFO_EX. The native call writes a
        /// list address into a pointer-sized slot. The list is converted and then released in
        /// finally through FreeReceiversCertificatesInternal.
        /// </summary>
        private static int GetReceiversCertificatesInternal(
            out EU_CERT_INFO_EX[] certificates)
        {
            EUMarshal certs = null;
            // On failure the caller gets an empty array rather than null: a nonzero native code is
            // returned with certificates.Length equal to 0.
            certificates = new EU_CERT_INFO_EX[0];
            try
            {
                certs = new EUMarshal(Marshal.SizeOf(typeof(System.IntPtr)));
                // Cleared so the release in finally finds a zero address and skips freeing when
                // the native call wrote nothing.
                Marshal.WriteIntPtr(certs.DataPtr, System.IntPtr.Zero);
                int RetVal = (int)EUGetReceiversCertificates(certs.DataPtr);
                if (0 != RetVal) return RetVal;
                // Converted inside try, so this runs before finally frees the native list.
                certificates = certs.GetCertsInfoEx(true);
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
                if (null != certs)
                    FreeReceiversCertificatesInternal(certs);
            }
            return 0;
        }

        /// <summary>
        /// Same as GetReceiversCertificatesInternal, except the list comes from
        /// EUGetReceiversCertificatesRSA; it is released through the same helper.
        /// </summary>
        private static int GetReceiversCertificatesRSAInternal(
            out EU_CERT_INFO_EX[] certificates)
        {
            EUMarshal certs = null;
            certificates = new EU_CERT_INFO_EX[0];
            try
            {
                certs = new EUMarshal(Marshal.SizeOf(typeof(System.IntPtr)));
                Marshal.WriteIntPtr(certs.DataPtr, System.IntPtr.Zero);
                int RetVal = (int)EUGetReceiversCertificatesRSA(certs.DataPtr);
                if (0 != RetVal) return RetVal;
                certificates = certs.GetCertsInfoEx(true);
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
                if (null != certs)
                    FreeReceiversCertificatesInternal(certs);
            }
            return 0;
        }

        /// <summary>
        /// Multi-recipient form of EnvelopDataInternal: recipients are given as an array of issuers
        /// and an array of serials, each marshalled into its own block. Data and output selection
        /// match the single-recipient version.
        /// </summary>
        private static int EnvelopDataExInternal(
            string[] recipientsCertIssuers,
            string[] recipientsCertSerials,
            Boolean signData,
            string dataString,
            byte[] dataBinary,
            ref string envelopedDataString,
            ref byte[] envelopedDataBinary)
        {
            EUMarshal envDataStr = null, envDataBin = null;
            try
            {
                EUMarshal recipCertIssuers = new EUMarshal(
                    recipientsCertIssuers);
                int RetVal;
                EUMarshal recipCertSerials = new EUMarshal(
                    recipientsCertSerials);
                EUMarshal data = new EUMarshal();
                if (null != dataString)
                    data = new EUMarshal(dataString, false);
                else if (null != dataBinary)
                    data = new EUMarshal(dataBinary);
                envDataStr = new EUMarshal();
                envDataBin = new EUMarshal();
                // As elsewhere, a non-null envelopedDataString takes priority. If both ref
                // arguments are null, no result is read back and 0 is still returned on success.
                if (null != envelopedDataString)
                    envDataStr = new EUMarshal(false, (IntPtr)0);
                else if (null != envelopedDataBinary)
                    envDataBin = new EUMarshal(true, (IntPtr)0);
                RetVal = (int)EUEnvelopDataEx(
                    recipCertIssuers.DataPtr,
                    recipCertSerials.DataPtr,
                    signData ? 1 : 0,
                    data.DataPtr,
                    data.DataLength,
                    envDataStr.DataPtr,
                    envDataBin.DataPtr,
                    envDataBin.BinaryDataLengthPtr);
                // Any nonzero native code returns here with both ref arguments unchanged.
                if (0 != RetVal) return RetVal;
                if (null != envelopedDataString)
                    envelopedDataString = envDataStr.GetStringData(true, true);
                else if (null != envelopedDataBinary)
                    envelopedDataBinary = envDataBin.GetBinaryData(true);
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
                if (null != envDataStr)
                    envDataStr.FreeData();
                if (null != envDataBin)
                    envDataBin.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Combines the RSA and multi-recipient forms: the algorithm is widened to IntPtr and
        /// passed with the two recipient arrays. Data and output rules are the same as in
        /// EnvelopDataExInternal.
        /// </summary>
        private static int EnvelopDataRSAExInternal(
            EU_CONTENT_ENC_ALGO_TYPE algo,
            string[] recipientsCertIssuers,
            string[] recipientsCertSerials,
            Boolean signData,
            string dataString,
            byte[] dataBinary,
            ref string envelopedDataString,
            ref byte[] envelopedDataBinary)
        {
            EUMarshal envDataStr = null, envDataBin = null;
            try
            {
                int RetVal;
                EUMarshal recipCertIssuers = new EUMarshal(
                    recipientsCertIssuers);
                EUMarshal recipCertSerials = new EUMarshal(
                    recipientsCertSerials);
                EUMarshal data = new EUMarshal();
                if (null != dataString)
                    data = new EUMarshal(dataString, false);
                else if (null != dataBinary)
                    data = new EUMarshal(dataBinary);
                envDataStr = new EUMarshal();
                envDataBin = new EUMarshal();
                if (null != envelopedDataString)
                    envDataStr = new EUMarshal(false, (IntPtr)0);
                else if (null != envelopedDataBinary)
                    envDataBin = new EUMarshal(true, (IntPtr)0);
                // Argument order: algorithm, issuers, serials, the 1 or 0 signing flag, data
                // pointer and length, then the output blocks.
                RetVal = (int)EUEnvelopDataRSAEx(
                    (IntPtr)(int)algo,
                    recipCertIssuers.DataPtr,
                    recipCertSerials.DataPtr,
                    signData ? 1 : 0,
                    data.DataPtr,
                    data.DataLength,
                    envDataStr.DataPtr,
                    envDataBin.DataPtr,
                    envDataBin.BinaryDataLengthPtr);
                if (0 != RetVal) return RetVal;
                if (null != envelopedDataString)
                    envelopedDataString = envDataStr.GetStringData(true, true);
                else if (null != envelopedDataBinary)
                    envelopedDataBinary = envDataBin.GetBinaryData(true);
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
                // Frees whichever output blocks exist on every exit, after any result was read out
                // above.
                if (null != envDataStr)
                    envDataStr.FreeData();
                if (null != envDataBin)
                    envDataBin.FreeData();
            }
            return 0;
        }
    }
}
