/*
 * Wraps native EU* library calls for password-based data protection, enveloping and developing
 * data or files under a private-key context, client and server session handshakes with session
 * encryption, context creation and parameters, and the SCC client with its statistics. Nearly
 * every private method follows one pattern: it builds EUMarshal buffers for the inputs and empty
 * output slots, calls the native function, reads a non-zero returned pointer as an error code, and
 * copies results into managed out or ref parameters. Native output buffers are released in a
 * finally block where the method creates one. EUSignCPException becomes its errorCode and any
 * other exception becomes EU_ERROR_UNKNOWN, so private methods report failure as an int. The
 * session parameters chain: client step 1 yields client data for server step 1, whose server data
 * feeds client step 2, whose optional client data feeds server step 2. The public methods turn a
 * code other than EU_ERROR_NONE into a RaiseError call.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.EUSignDroid
{
    /// <summary>
    /// Предоставляет методы для работы с средствами крипографии.
    /// </summary>
    public partial class IEUSignCP
    {
        #region Private Methods

        /// <summary>
        /// Protects either dataString or dataBinary with the password; the string is used when both
        /// are non-null. The caller picks the output form by passing a non-null protectedDataString
        /// or protectedDataBinary, and only that one is overwritten; the string form wins when both
        /// are non-null. If neither selector is non-null, the native call gets only placeholder
        /// output slots and both ref parameters are left unchanged.
        /// </summary>
        private static int ProtectDataByPasswordInternal(string dataString, byte[] dataBinary, string password,
            ref string protectedDataString, ref byte[] protectedDataBinary)
        {
            // Declared outside the try so the finally block can release whichever output slots
            // were created, even after an early return or an exception.
            EUMarshal marshalProtectedStr = null;
            EUMarshal marshalProtectedBin = null;

            try
            {
                IntPtr err;
                // Default EUMarshal instances act as placeholders, so DataPtr and DataLength can
                // be passed to the native call even when that argument was not supplied.
                EUMarshal marshalData = new EUMarshal();
                EUMarshal marshalPassword = new EUMarshal();
                marshalProtectedStr = new EUMarshal();
                marshalProtectedBin = new EUMarshal();

                if (password != null)
                {
                    marshalPassword = new EUMarshal(password, true);
                }
                if (dataString != null)
                {
                    marshalData = new EUMarshal(dataString, false);
                }
                else if (dataBinary != null)
                {
                    marshalData = new EUMarshal(dataBinary);
                }
                // Only the null-or-not state of the ref arguments matters here; their current
                // contents are never read and are replaced on success.
                if (protectedDataString != null)
                {
                    marshalProtectedStr = new EUMarshal(false, (IntPtr)0);
                }
                else if (protectedDataBinary != null)
                {
                    marshalProtectedBin = new EUMarshal(true, (IntPtr)0);
                }

                // Both output slots go to the native call, but only the one chosen above was built
                // as an output buffer; the other is still the default placeholder.
                err = EUProtectDataByPassword(marshalData.DataPtr, marshalData.DataLength, marshalPassword.DataPtr,
                    marshalProtectedStr.DataPtr, marshalProtectedBin.DataPtr, marshalProtectedBin.BinaryDataLengthPtr);

                // A zero pointer means success. On any other value the ref outputs keep whatever
                // the caller passed in, and the finally block still frees the slots.
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32(); ;
                }

                // The result is read from the same slot that was chosen before the call, so the
                // output form matches the selector the caller passed.
                if (protectedDataString != null)
                {
                    protectedDataString = marshalProtectedStr.GetStringData(true, true);
                }
                else if (protectedDataBinary != null)
                {
                    protectedDataBinary = marshalProtectedBin.GetBinaryData(true);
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
                // Runs on every path, including the early error return and both catch blocks, so
                // native output memory from the call is not left behind.
                if (marshalProtectedStr != null)
                {
                    marshalProtectedStr.FreeData();
                }

                if (marshalProtectedBin != null)
                {
                    marshalProtectedBin.FreeData();
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Reverses ProtectDataByPasswordInternal. The protected input is taken from the string
        /// when it is non-null, otherwise from the bytes. The native call always writes into a
        /// single binary output slot. That result is then turned into a string or a byte array
        /// depending on which of dataString or dataBinary the caller passed as non-null, with the
        /// string form winning.
        /// </summary>
        private static int UnprotectDataByPasswordInternal(string protectedDataString, byte[] protectedDataBinary,
            string password, ref string dataString, ref byte[] dataBinary)
        {
            EUMarshal marshalData = null;

            try
            {
                IntPtr err;
                EUMarshal marshalProtectedStr = new EUMarshal();
                EUMarshal marshalProtectedBin = new EUMarshal();
                EUMarshal marshalPassword = new EUMarshal();
                // One output slot serves both result forms; only the conversion after the call
                // differs, so only this slot needs freeing in finally.
                marshalData = new EUMarshal(true, (IntPtr)0);

                if (password != null)
                {
                    marshalPassword = new EUMarshal(password, true);
                }
                if (protectedDataString != null)
                {
                    marshalProtectedStr = new EUMarshal(protectedDataString, true);
                }
                else if (protectedDataBinary != null)
                {
                    marshalProtectedBin = new EUMarshal(protectedDataBinary);
                }

                // The string pointer and the binary pointer and length are all passed; the one not
                // supplied is the default placeholder.
                err = EUUnprotectDataByPassword(marshalProtectedStr.DataPtr, marshalProtectedBin.DataPtr,
                    marshalProtectedBin.DataLength, marshalPassword.DataPtr, marshalData.DataPtr,
                    marshalData.BinaryDataLengthPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }

                if (dataString != null)
                {
                    // GetStringData is called with different flags here than in
                    // ProtectDataByPasswordInternal, so the two string outputs are read
                    // differently.
                    dataString = marshalData.GetStringData(true, false);
                }
                else if (dataBinary != null)
                {
                    dataBinary = marshalData.GetBinaryData(true);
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
                if (marshalData != null)
                {
                    marshalData.FreeData();
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Envelopes data for every certificate in recipientCerts under the private-key context,
        /// optionally signing it and appending the sender certificate. recipientCerts must not be
        /// null, because its Length is read both for the native call and again in finally. When
        /// dataString and dataBinary are both given, the string is used. envelopedData stays null
        /// unless the native call succeeds.
        /// </summary>
        private static int CtxEnvelopDataInternal(IntPtr privateKeyContext, byte[][] recipientCerts,
            int recipientAppendType, bool signData, bool appendCert, string dataString, byte[] dataBinary,
            out byte[] envelopedData)
        {
            // Zero until CopyArraysOfBytesToIntPtr fills them, so the finally block always has
            // defined values to pass back to FreeArraysOfBytesInIntPtr.
            IntPtr recipientCertPtr = IntPtr.Zero;
            IntPtr recipientLenPtr = IntPtr.Zero;
            EUMarshal marshalEnveloped = null;
            envelopedData = null;

            try
            {
                IntPtr err;
                EUMarshal marshalData = new EUMarshal();
                // Builds the native arrays of certificate pointers and lengths. This happens
                // inside the try so that the finally block releases them on every later failure.
                EUMarshal.CopyArraysOfBytesToIntPtr(recipientCerts, ref recipientCertPtr, ref recipientLenPtr);
                if (dataString != null)
                {
                    marshalData = new EUMarshal(dataString, false);
                }
                else if (dataBinary != null)
                {
                    marshalData = new EUMarshal(dataBinary);
                }
                // This output slot is built with the private-key context rather than a zero
                // pointer, as in the other context-based methods in this file.
                marshalEnveloped = new EUMarshal(true, privateKeyContext);
                // The certificate count and append type are widened to IntPtr, and the two flags
                // become 1 or 0; for example, signData true with appendCert false passes 1 and 0.
                err = EUCtxEnvelopData(privateKeyContext, new IntPtr(recipientCerts.Length), recipientCertPtr,
                    recipientLenPtr, new IntPtr(recipientAppendType), signData ? 1 : 0, appendCert ? 1 : 0,
                    marshalData.DataPtr, marshalData.DataLength, marshalEnveloped.DataPtr,
                    marshalEnveloped.BinaryDataLengthPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32(); ;
                }
                envelopedData = marshalEnveloped.GetBinaryData(true);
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
                // Frees the recipient arrays with the same count that was used to build them.
                EUMarshal.FreeArraysOfBytesInIntPtr(recipientCerts.Length, recipientCertPtr, recipientLenPtr);
                if (marshalEnveloped != null)
                {
                    marshalEnveloped.FreeData();
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// File counterpart of CtxEnvelopDataInternal. It handles recipients the same way, and the
        /// native call reads fileName and writes envelopedFileName itself. No managed output buffer
        /// is created, so the finally block only has to release the recipient arrays.
        /// </summary>
        private static int CtxEnvelopFileInternal(IntPtr privateKeyContext, byte[][] recipientCerts,
            int recipientAppendType, bool signData, bool appendCert, string fileName, string envelopedFileName)
        {
            IntPtr recipientCertPtr = IntPtr.Zero;
            IntPtr recipientLenPtr = IntPtr.Zero;

            try
            {
                IntPtr err;
                EUMarshal marshalFileName = new EUMarshal(fileName, true);
                EUMarshal marshalEnvelopedFileName = new EUMarshal(envelopedFileName, true);

                EUMarshal.CopyArraysOfBytesToIntPtr(recipientCerts, ref recipientCertPtr, ref recipientLenPtr);

                err = EUCtxEnvelopFile(
                    privateKeyContext, new IntPtr(recipientCerts.Length), recipientCertPtr, recipientLenPtr,
                    new IntPtr(recipientAppendType), signData ? 1 : 0, appendCert ? 1 : 0,
                    marshalFileName.DataPtr, marshalEnvelopedFileName.DataPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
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
                EUMarshal.FreeArraysOfBytesInIntPtr(recipientCerts.Length, recipientCertPtr, recipientLenPtr);
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Opens enveloped data given as a string or as bytes (the string wins), optionally checked
        /// against senderCert. It returns the plain bytes and an EU_SENDER_INFO. senderInfo is
        /// reset first, so any failure leaves it with filled false, a zero intSenderInfo and a null
        /// senderInfoPtr, and leaves data null.
        /// </summary>
        private static int CtxDevelopDataInternal(IntPtr privateKeyContext, string envelopedDataString, byte[] envelopedDataBinary,
            byte[] senderCert, out byte[] data, out EU_SENDER_INFO senderInfo)
        {
            EUMarshal marshalData = null;
            EUMarshal marshalSenderInfo = null;

            senderInfo = new EU_SENDER_INFO();
            senderInfo.filled = false;
            senderInfo.intSenderInfo = IntPtr.Zero;
            senderInfo.senderInfoPtr = null;
            data = null;

            try
            {
                IntPtr err;
                EUMarshal marshalSenderCert = new EUMarshal();
                EUMarshal marshalEnvelopedStr = new EUMarshal();
                EUMarshal marshalEnvelopedBin = new EUMarshal();
                marshalData = new EUMarshal(true, privateKeyContext);
                // The sender-info buffer is sized for the native structure. Its first Int32, the
                // usage flags, is zeroed before the native call fills the rest.
                marshalSenderInfo = new EUMarshal(EUMarshal.EU_SENDER_INFO_SIZE);
                Marshal.WriteInt32(marshalSenderInfo.DataPtr, 0); // Zero usage flags

                if (senderCert != null)
                {
                    marshalSenderCert = new EUMarshal(senderCert);
                }
                if (envelopedDataString != null)
                {
                    marshalEnvelopedStr = new EUMarshal(envelopedDataString, true);
                }
                else if (envelopedDataBinary != null)
                {
                    marshalEnvelopedBin = new EUMarshal(envelopedDataBinary);
                }

                err = EUCtxDevelopData(privateKeyContext, marshalEnvelopedStr.DataPtr, marshalEnvelopedBin.DataPtr,
                    marshalEnvelopedBin.DataLength, marshalSenderCert.DataPtr, marshalSenderCert.DataLength,
                    marshalData.DataPtr, marshalData.BinaryDataLengthPtr, marshalSenderInfo.DataPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32(); ;
                }

                // The parsed EU_SENDER_INFO may keep using the native buffer. When senderInfoPtr
                // is set, the local reference is dropped so the finally block does not free memory
                // the caller still reads, and ownership passes to senderInfo.
                senderInfo = new EU_SENDER_INFO(marshalSenderInfo);
                if (senderInfo.senderInfoPtr != null)
                {
                    marshalSenderInfo = null; // Direct access from senderInfoPtr
                }
                data = marshalData.GetBinaryData(true);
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
                // Frees the sender-info buffer on error paths, and on success when it was not
                // handed to senderInfo. The private-key context is passed along for that release.
                if (marshalSenderInfo != null)
                {
                    FreeSenderInfoInternal(marshalSenderInfo, privateKeyContext);
                }

                if (marshalData != null)
                {
                    marshalData.FreeData();
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// File counterpart of CtxDevelopDataInternal. The native call reads envelopedFileName and
        /// writes the plain result to fileName. Only sender info comes back to the caller, under
        /// the same ownership rule.
        /// </summary>
        private static int CtxDevelopFileInternal(IntPtr privateKeyContext, string envelopedFileName,
            byte[] senderCert, string fileName, out EU_SENDER_INFO senderInfo)
        {
            EUMarshal marshalSenderInfo = null;

            senderInfo = new EU_SENDER_INFO();
            senderInfo.filled = false;
            senderInfo.intSenderInfo = IntPtr.Zero;
            senderInfo.senderInfoPtr = null;

            try
            {
                IntPtr err;
                EUMarshal marshalFileName = new EUMarshal(fileName, true);
                EUMarshal marshalSenderCert = new EUMarshal();
                EUMarshal marshalEnvelopedFileName = new EUMarshal(envelopedFileName, true);
                marshalSenderInfo = new EUMarshal(EUMarshal.EU_SENDER_INFO_SIZE);
                Marshal.WriteInt32(marshalSenderInfo.DataPtr, 0); // Zero usage flags

                if (senderCert != null)
                {
                    marshalSenderCert = new EUMarshal(senderCert);
                }

                err = EUCtxDevelopFile(privateKeyContext, marshalEnvelopedFileName.DataPtr,
                    marshalSenderCert.DataPtr, marshalSenderCert.DataLength, marshalFileName.DataPtr,
                    marshalSenderInfo.DataPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }

                // Same hand-over as in CtxDevelopDataInternal: a non-null senderInfoPtr means the
                // buffer now belongs to senderInfo and must not be freed here.
                senderInfo = new EU_SENDER_INFO(marshalSenderInfo);
                if (senderInfo.senderInfoPtr != null)
                {
                    marshalSenderInfo = null; // Direct access from senderInfoPtr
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
                if (marshalSenderInfo != null)
                {
                    FreeSenderInfoInternal(marshalSenderInfo, privateKeyContext);
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Appends data to a previous envelope for senderCert and returns the new enveloped bytes.
        /// A previous envelope given as a string is first Base64-decoded into prevEnvelopedBinary,
        /// replacing any bytes passed in that parameter. If decoding fails, its error code is
        /// returned before any native buffer is created.
        /// </summary>
        private static int CtxEnvelopAppendDataInternal(IntPtr privateKeyContext, string dataString, byte[] dataBinary,
            byte[] senderCert, string prevEnvelopedString, byte[] prevEnvelopedBinary, out byte[] envelopedData)
        {
            EUMarshal marshalEnveloped = null;
            envelopedData = null;

            try
            {
                IntPtr err;
                if (prevEnvelopedString != null)
                {
                    int ret;
                    // Reassigns only the local parameter, so the caller's array is untouched; for
                    // example, passing both forms means the string's decoded bytes are what gets
                    // appended to.
                    ret = BASE64Decode(prevEnvelopedString, out prevEnvelopedBinary);
                    if (ret != EU_ERROR_NONE)
                    {
                        return ret;
                    }
                }

                EUMarshal marshalData = new EUMarshal();
                EUMarshal marshalSenderCert = new EUMarshal();
                // Marshalled without a null check, unlike the optional data and sender certificate
                // below.
                EUMarshal marshalPrevEnvelopedBin = new EUMarshal(prevEnvelopedBinary);

                if (dataString != null)
                {
                    marshalData = new EUMarshal(dataString, false);
                }
                else if (dataBinary != null)
                {
                    marshalData = new EUMarshal(dataBinary);
                }
                if (senderCert != null)
                {
                    marshalSenderCert = new EUMarshal(senderCert);
                }

                marshalEnveloped = new EUMarshal(true, privateKeyContext);

                // The previous envelope is always passed as binary pointer and length, since any
                // string form was decoded above.
                err = EUCtxEnvelopAppendData(privateKeyContext, marshalData.DataPtr, marshalData.DataLength,
                    marshalSenderCert.DataPtr, marshalSenderCert.DataLength, marshalPrevEnvelopedBin.DataPtr,
                    marshalPrevEnvelopedBin.DataLength, marshalEnveloped.DataPtr,
                    marshalEnveloped.BinaryDataLengthPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32(); ;
                }
                envelopedData = marshalEnveloped.GetBinaryData(true);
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
                if (marshalEnveloped != null)
                {
                    marshalEnveloped.FreeData();
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// File counterpart of CtxEnvelopAppendDataInternal: the native call reads fileName and
        /// prevEnvelopedFileName and writes envelopedFileName. Nothing is returned besides the
        /// code, and no output buffer needs freeing.
        /// </summary>
        private static int CtxEnvelopAppendFileInternal(IntPtr privateKeyContext, string fileName, byte[] senderCert,
            string prevEnvelopedFileName, string envelopedFileName)
        {
            try
            {
                IntPtr err;
                EUMarshal marshalSenderCert = new EUMarshal();
                EUMarshal marshalFileName = new EUMarshal(fileName, true);
                EUMarshal marshalPrevEnvelopedFileName = new EUMarshal(prevEnvelopedFileName, true);
                EUMarshal marshalEnvelopedFileName = new EUMarshal(envelopedFileName, true);

                if (senderCert != null)
                {
                    marshalSenderCert = new EUMarshal(senderCert);
                }

                err = EUCtxEnvelopAppendFile(privateKeyContext, marshalFileName.DataPtr,
                    marshalSenderCert.DataPtr, marshalSenderCert.DataLength,
                    marshalPrevEnvelopedFileName.DataPtr, marshalEnvelopedFileName.DataPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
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

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Ends a session handle made by the session-create or load methods. The native result is
        /// not checked, so only a thrown exception produces a code, and any exception maps to
        /// EU_ERROR_UNKNOWN.
        /// </summary>
        private static int SessionDestroyInternal(IntPtr session)
        {
            try
            {
                EUSessionDestroy(session);
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// First client step: creates a client session handle and the client data to send to the
        /// server, valid for expireTime. The handle comes back through a pointer-sized slot, and
        /// the data through a binary output slot that is freed in finally.
        /// </summary>
        private static int ClientSessionCreateStep1Internal(int expireTime, out IntPtr clientSession, out byte[] clientData)
        {
            EUMarshal marshalData = null;
            clientSession = IntPtr.Zero;
            clientData = null;

            try
            {
                IntPtr err;
                // Holds exactly one pointer, which the native call sets to the new session handle;
                // GetPointerData reads it back.
                EUMarshal marshalClientSession = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
                marshalData = new EUMarshal(true, (IntPtr)0);

                err = EUClientSessionCreateStep1(new IntPtr(expireTime), marshalClientSession.DataPtr,
                    marshalData.DataPtr, marshalData.BinaryDataLengthPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }
                clientSession = marshalClientSession.GetPointerData(true);
                clientData = marshalData.GetBinaryData(true);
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
                if (marshalData != null)
                {
                    marshalData.FreeData();
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// First server step: consumes the client's data and returns a server session handle plus
        /// the server data for the client's second step.
        /// </summary>
        private static int ServerSessionCreateStep1Internal(int expireTime, byte[] clientData,
            out IntPtr serverSession, out byte[] serverData)
        {
            EUMarshal marshalServerData = null;
            serverSession = IntPtr.Zero;
            serverData = null;

            try
            {
                IntPtr err;
                EUMarshal marshalClientData = new EUMarshal(clientData);
                EUMarshal marshalServerSession = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));

                marshalServerData = new EUMarshal(true, (IntPtr)0);

                err = EUServerSessionCreateStep1(new IntPtr(expireTime), marshalClientData.DataPtr,
                    marshalClientData.DataLength, marshalServerSession.DataPtr, marshalServerData.DataPtr,
                    marshalServerData.BinaryDataLengthPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }

                serverSession = marshalServerSession.GetPointerData(true);
                serverData = marshalServerData.GetBinaryData(true);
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
                if (marshalServerData != null)
                {
                    marshalServerData.FreeData();
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Second client step: consumes the server data. clientData is only a selector. If it is
        /// null, no output slot is built, the native call gets the placeholder, and clientData
        /// stays null. If it is non-null, it is replaced with the bytes the native call produces,
        /// for ServerSessionCreateStep2Internal.
        /// </summary>
        private static int ClientSessionCreateStep2Internal(IntPtr clientSession,
            byte[] serverData, ref byte[] clientData)
        {
            EUMarshal marshalClientData = null;

            try
            {
                IntPtr err;
                EUMarshal marshalServerData = new EUMarshal(serverData);
                marshalClientData = new EUMarshal();
                if (clientData != null)
                {
                    marshalClientData = new EUMarshal(true, (IntPtr)0);
                }

                err = EUClientSessionCreateStep2(clientSession, marshalServerData.DataPtr,
                    marshalServerData.DataLength, marshalClientData.DataPtr, marshalClientData.BinaryDataLengthPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }

                if (clientData != null)
                {
                    clientData = marshalClientData.GetBinaryData(true);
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
                if (marshalClientData != null)
                {
                    marshalClientData.FreeData();
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Second server step: completes the server session from the client's answer. Nothing but
        /// the code is returned.
        /// </summary>
        private static int ServerSessionCreateStep2Internal(IntPtr serverSession, byte[] clientData)
        {
            try
            {
                IntPtr err;
                EUMarshal marshalClientData = new EUMarshal(clientData);

                err = EUServerSessionCreateStep2(serverSession, marshalClientData.DataPtr,
                    marshalClientData.DataLength);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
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

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Creates a client session in one step. The server is identified by issuer and serial when
        /// both are non-null, otherwise by the certificate bytes. For example, an issuer with a
        /// null serial and a certificate given uses the certificate and ignores the issuer. Returns
        /// the session handle and the client data for the server.
        /// </summary>
        private static int ClientDynamicKeySessionCreateInternal(int expireTime, string serverCertIssuer,
            string serverCertSerial, byte[] serverCert, out IntPtr clientSession, out byte[] clientData)
        {
            EUMarshal marshalData = null;
            clientSession = IntPtr.Zero;
            clientData = null;

            try
            {
                IntPtr err;
                EUMarshal marshalSrvCertIssuer = new EUMarshal();
                EUMarshal marshalSrvCertSerial = new EUMarshal();
                EUMarshal marshalSrvCert = new EUMarshal();
                EUMarshal marshalClientSession = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
                marshalData = new EUMarshal(true, (IntPtr)0);

                if (serverCertIssuer != null && serverCertSerial != null)
                {
                    marshalSrvCertIssuer = new EUMarshal(serverCertIssuer, true);
                    marshalSrvCertSerial = new EUMarshal(serverCertSerial, true);
                }
                else if (serverCert != null)
                {
                    marshalSrvCert = new EUMarshal(serverCert);
                }

                err = EUClientDynamicKeySessionCreate(
                    new IntPtr(expireTime), marshalSrvCertIssuer.DataPtr, marshalSrvCertSerial.DataPtr,
                    marshalSrvCert.DataPtr, marshalSrvCert.DataLength, marshalClientSession.DataPtr,
                    marshalData.DataPtr, marshalData.BinaryDataLengthPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }

                clientSession = marshalClientSession.GetPointerData(true);
                clientData = marshalData.GetBinaryData(true);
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
                if (marshalData != null)
                {
                    marshalData.FreeData();
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Server side of the dynamic-key session: a single step that turns the client's data into
        /// a server session handle, with no data sent back.
        /// </summary>
        private static int ServerDynamicKeySessionCreateInternal(int expireTime, byte[] clientData,
            out IntPtr serverSession)
        {
            serverSession = IntPtr.Zero;

            try
            {
                IntPtr err;
                EUMarshal marshalClientData = new EUMarshal(clientData);
                EUMarshal marshalServerSession = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));

                err = EUServerDynamicKeySessionCreate(new IntPtr(expireTime), marshalClientData.DataPtr,
                    marshalClientData.DataLength, marshalServerSession.DataPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }

                serverSession = marshalServerSession.GetPointerData(true);
            }
            catch (EUSignCPException ex)
            {
                return ex.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Any non-zero native result becomes true. On an exception, isInitializes stays false and
        /// EU_ERROR_UNKNOWN is returned.
        /// </summary>
        private static int SessionIsInitializedInternal(IntPtr session, out bool isInitializes)
        {
            isInitializes = false;
            try
            {
                isInitializes = (EUSessionIsInitialized(session) != 0);
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Serializes a session into bytes that SessionLoadInternal can turn back into a handle.
        /// </summary>
        private static int SessionSaveInternal(IntPtr session, out byte[] sessionData)
        {
            EUMarshal marshalData = null;
            sessionData = null;

            try
            {
                IntPtr err;
                marshalData = new EUMarshal(true, (IntPtr)0);
                err = EUSessionSave(session, marshalData.DataPtr, marshalData.BinaryDataLengthPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }
                sessionData = marshalData.GetBinaryData(true);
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
                if (marshalData != null)
                {
                    marshalData.FreeData();
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Restores a session handle from bytes produced by SessionSaveInternal; session stays zero
        /// on failure.
        /// </summary>
        private static int SessionLoadInternal(byte[] sessionData, out IntPtr session)
        {
            session = IntPtr.Zero;

            try
            {
                IntPtr err;
                EUMarshal marshalData = new EUMarshal(sessionData);
                EUMarshal marshalSessionPtr = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));

                err = EUSessionLoad(marshalData.DataPtr, marshalData.DataLength, marshalSessionPtr.DataPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }

                session = marshalSessionPtr.GetPointerData(true);
            }
            catch (EUSignCPException ex)
            {
                return ex.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Unlike most methods here, the native result is returned as-is instead of being mapped to
        /// EU_ERROR_NONE on zero.
        /// </summary>
        private static int SessionCheckCertificatesInternal(IntPtr session)
        {
            try
            {
                return EUSessionCheckCertificates(session).ToInt32();
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
        }

        /// <summary>
        /// Encrypts or decrypts one block with the session, depending on encrypt. Both native
        /// functions take the same input and output slots, so only the call differs. dataOut is a
        /// new array and stays null on failure.
        /// </summary>
        private static int SessionProccessDataInternal(IntPtr session, bool encrypt, byte[] dataIn,
            out byte[] dataOut)
        {
            EUMarshal marshalBuffer = null;
            dataOut = null;

            try
            {
                IntPtr err;
                EUMarshal marshalData = new EUMarshal(dataIn);
                marshalBuffer = new EUMarshal(true, (IntPtr)0);

                if (encrypt)
                {
                    err = EUSessionEncrypt(session, marshalData.DataPtr,
                        marshalData.DataLength, marshalBuffer.DataPtr, marshalBuffer.BinaryDataLengthPtr);
                }
                else
                {
                    err = EUSessionDecrypt(session, marshalData.DataPtr,
                        marshalData.DataLength, marshalBuffer.DataPtr, marshalBuffer.BinaryDataLengthPtr);
                }
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }

                dataOut = marshalBuffer.GetBinaryData(true);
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
                if (marshalBuffer != null)
                {
                    marshalBuffer.FreeData();
                }
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// In-place variant: the native call works on the marshalled copy of data, which is then
        /// copied back into the caller's array. The result therefore has exactly data.Length bytes,
        /// and data must not be null.
        /// </summary>
        private static int SessionProccessDataContinueInternal(IntPtr session, bool encrypt, ref byte[] data)
        {
            try
            {
                IntPtr err;
                EUMarshal marshalData = new EUMarshal(data);

                if (encrypt)
                {
                    err = EUSessionEncryptContinue(session, marshalData.DataPtr, marshalData.DataLength);
                }
                else
                {
                    err = EUSessionDecryptContinue(session, marshalData.DataPtr, marshalData.DataLength);
                }
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }

                // Copies data.Length bytes back over the caller's array; the ref parameter keeps
                // the same array instance.
                Marshal.Copy(marshalData.DataPtr, data, 0, data.Length);
                marshalData.FreeData();
            }
            catch (EUSignCPException ex)
            {
                return ex.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Fetches the certificate information of the session's other party into a buffer sized for
        /// the native structure, then parses it into EU_CERT_INFO. The finally block passes that
        /// buffer to FreeCertInfoInternal on every path.
        /// </summary>
        private static int SessionGetPeerCertificateInfoInternal(IntPtr session, out EU_CERT_INFO certInfo)
        {
            EUMarshal marshalData = null;
            certInfo = new EU_CERT_INFO();

            try
            {
                IntPtr err;
                marshalData = new EUMarshal(EUMarshal.EU_CERT_INFO_SIZE);
                // Clears the usage-flags field before the native call fills the structure, as the
                // sender-info buffers do.
                Marshal.WriteInt32(marshalData.DataPtr, 0); // Zero usage flags
                err = EUSessionGetPeerCertificateInfo(session, marshalData.DataPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }
                certInfo = new EU_CERT_INFO(marshalData.DataPtr);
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
                FreeCertInfoInternal(marshalData);
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Creates the native context handle that the Ctx* methods take as privateKeyContext;
        /// CtxFreeInternal releases it. context stays zero on failure.
        /// </summary>
        private static int CtxCreateInternal(out IntPtr context)
        {
            context = IntPtr.Zero;

            try
            {
                IntPtr err;
                EUMarshal marshalContext = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));

                err = EUCtxCreate(marshalContext.DataPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }

                context = marshalContext.GetPointerData(true);
            }
            catch (EUSignCPException ex)
            {
                return ex.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// As in SessionDestroyInternal, the native result is ignored and only an exception yields
        /// EU_ERROR_UNKNOWN.
        /// </summary>
        private static int CtxFreeInternal(IntPtr context)
        {
            try
            {
                EUCtxFree(context);
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Marshals parameterValue according to its runtime type. A bool becomes an INT_SIZE
        /// integer of 1 or 0 (true writes 1). An int is written as is. A string is marshalled as
        /// text. Any other type, including null, leaves the default placeholder, whose pointer and
        /// length are still passed.
        /// </summary>
        private static int CtxSetParameterInternal(IntPtr context, string parameterName, object parameterValue)
        {
            try
            {
                EUMarshal marshalParameterName = new EUMarshal(parameterName, true);
                EUMarshal marshalParameterValue = new EUMarshal();
                if (parameterValue is bool)
                {
                    bool boolValue = (bool)parameterValue;
                    marshalParameterValue = new EUMarshal(EUMarshal.INT_SIZE);
                    Marshal.WriteInt32(marshalParameterValue.DataPtr, boolValue ? 1 : 0);
                }
                else if (parameterValue is int)
                {
                    int intValue = (int)parameterValue;
                    marshalParameterValue = new EUMarshal(EUMarshal.INT_SIZE);
                    Marshal.WriteInt32(marshalParameterValue.DataPtr, intValue);
                }
                else if (parameterValue is string)
                {
                    marshalParameterValue = new EUMarshal((string)parameterValue, true);
                }

                IntPtr err = EUCtxSetParameter(context, marshalParameterName.DataPtr,
                    marshalParameterValue.DataPtr, marshalParameterValue.DataLength);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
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

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Reads the SCC client running state from an INT_SIZE slot that the native call fills;
        /// running stays false on failure.
        /// </summary>
        private static int SCClientIsRunningInternal(out bool running)
        {
            running = false;

            try
            {
                IntPtr err;
                EUMarshal marshalRunning = new EUMarshal(EUMarshal.INT_SIZE);
                err = EUSCClientIsRunning(marshalRunning.DataPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }
                running = marshalRunning.GetBoolData(true);
            }
            catch (EUSignCPException ex)
            {
                return ex.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Passes the native result straight through, like SessionCheckCertificatesInternal.
        /// </summary>
        private static int SCClientStartInternal()
        {
            try
            {
                return EUSCClientStart().ToInt32();
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
        }

        /// <summary>
        /// Every exception is swallowed and there is no return value, so a stop failure is never
        /// reported.
        /// </summary>
        private static void SCClientStopInternal()
        {
            try
            {
                EUSCClientStop();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds an SCC gate on connectPort to gatewayAddress:gatewayPort. externalInterface and
        /// externalRouterIPAddress are optional; when null, the placeholder is passed. The ports
        /// are passed as short values without marshalling.
        /// </summary>
        private static int SCClientAddGateInternal(string gateName, short connectPort, string gatewayAddress,
            short gatewayPort, string externalInterface, string externalRouterIPAddress)
        {
            try
            {
                EUMarshal marshalGateName = new EUMarshal(gateName, true);
                IntPtr err;
                EUMarshal marshalGatewayAddress = new EUMarshal(gatewayAddress, true);
                // Optional arguments get a default EUMarshal so that DataPtr is still available
                // for the native call.
                EUMarshal marshalExternalInterface = (externalInterface != null) ?
                    new EUMarshal(externalInterface, true) : new EUMarshal();
                EUMarshal marshalExternalRouterIPAddress = (externalRouterIPAddress != null) ?
                    new EUMarshal(externalRouterIPAddress, true) : new EUMarshal();

                err = EUSCClientAddGate(marshalGateName.DataPtr, connectPort, marshalGatewayAddress.DataPtr,
                    gatewayPort, marshalExternalInterface.DataPtr, marshalExternalRouterIPAddress.DataPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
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

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Removes the gate registered for connectPort; only the native code decides whether such a
        /// gate exists.
        /// </summary>
        private static int SCClientRemoveGateInternal(short connectPort)
        {
            try
            {
                IntPtr err = EUSCClientRemoveGate(connectPort);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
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

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// statistic starts default-constructed, so an error or exception returns an empty
        /// EU_SCC_STATISTIC alongside the code.
        /// </summary>
        private static int SCClientGetStatisticInternal(out EU_SCC_STATISTIC statistic)
        {
            EUMarshal marshalStatistic = null;
            statistic = new EU_SCC_STATISTIC();

            try
            {
                IntPtr err;
                // The native side returns a pointer to a statistic structure that it allocated.
                // This slot, cleared first so that a failed call leaves nothing to release,
                // receives that pointer, and the structure is parsed into EU_SCC_STATISTIC before
                // finally releases it.
                marshalStatistic = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
                Marshal.WriteIntPtr(marshalStatistic.DataPtr, IntPtr.Zero);
                err = EUSCClientGetStatistic(marshalStatistic.DataPtr);
                if (err != IntPtr.Zero)
                {
                    return err.ToInt32();
                }

                statistic = new EU_SCC_STATISTIC(marshalStatistic.GetPointerData(false));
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
                SCClientFreeStatisticInternal(marshalStatistic);
            }

            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Releases a statistic slot filled by SCClientGetStatisticInternal. A null marshal, which
        /// happens when the slot was never created, returns EU_ERROR_NONE at once. The return value
        /// is not checked by the finally block that calls it.
        /// </summary>
        private static int SCClientFreeStatisticInternal(EUMarshal statistic)
        {
            if (statistic == null)
            {
                return EU_ERROR_NONE;
            }

            try
            {
                // A slot with no allocated memory has nothing to release.
                if (statistic.DataPtr == IntPtr.Zero)
                {
                    return EU_ERROR_NONE;
                }

                // Releases the native statistic structure through its own free routine, passing
                // the pointer stored in the slot.
                EUSCClientFreeStatistic(statistic.GetPointerData(true));
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_ERROR_NONE;
        }

        #endregion

        #region Public API Methods
        /// <summary>
        /// Forwards the file descriptor and descriptor bytes to SetUSBDeviceInternal. Any code
        /// other than EU_ERROR_NONE goes to RaiseError.
        /// </summary>
        public static void SetUSBDevice(int fd, byte[] descriptors)
        {
            int ret = SetUSBDeviceInternal(fd, descriptors);
            if (ret != EU_ERROR_NONE)
            {
                RaiseError(ret);
            }
        }

        /// <summary>
        /// Предварительная загрузка библиотек криптографических интерфейсов и ИИТ.
        /// Опциональная функция, позволяет предотвратить возможные ошибки
        /// при работе с ключами из-за одновременного доступа
        /// к библиотекам криптографических интерфейсов и ИИТ
        /// из различных потоков исполнения.
        /// </summary>
        /// <param name="libraries">Cписок имен библиотек, которые необходимо предварительно загрузить</param>
        public static void PreLoadLibraries(string[] libraries)
        {
            // A code other than EU_ERROR_NONE goes to RaiseError; nothing is returned.
            int ret = PreLoadLibrariesInternal(libraries);
            if (ret != EU_ERROR_NONE)
            {
                RaiseError(ret);
            }
        }

        /// <summary>
        /// Инициализация криптографических интерфейсов. Если установлен
        /// флаг EU_CPT_INIT_SCC_WORKER, то при инициализации будет загружен
        /// обработчик защищенного соединения (SCC).
        /// </summary>
        /// <returns>Код ошибки – константа класса <see cref="IEUSignCP"/> начинающаяся на «EU_ERROR_»</returns>
        public static int Initialize()
        {
            // The code is also returned, so a caller sees a value other than EU_ERROR_NONE only if
            // RaiseError returns instead of throwing.
            int ret = InitializeInternal();
            if (ret != EU_ERROR_NONE)
            {
                RaiseError(ret);
            }

            return ret;
        }

        /// <summary>
        /// Static method with the same name as Object.Finalize. It calls FinalizeInternal and sends
        /// any code other than EU_ERROR_NONE to RaiseError.
        /// </summary>
        public static void Finalize()
        {
            int ret = FinalizeInternal();
            if (ret != EU_ERROR_NONE)
            {
                RaiseError(ret);
            }
        }

        /// <summary>
        /// Прверка была ли проведена иницаиализация криптографических интерфейсов функцией Initialize.
        /// </summary>
        /// <returns>True если была проведена иницаиализация криптографических интерфейсов, false если нет.</returns>
        public static bool IsInitialized()
        {
            // Error code
            int ret = IsInitializedInternal(out bool result);

            // The flag is returned only after the error check, so on failure it depends on whether
            // RaiseError returns.
            if (ret != EU_ERROR_NONE)
            {
                RaiseError(ret);
            }

            return result;
        }

        #endregion
    }
}
