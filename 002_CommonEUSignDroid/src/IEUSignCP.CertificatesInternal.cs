/*
 * Wraps the native certificate library for the signing class. It covers storage parameters, OCSP
 * access settings, the certificate and CRL stores, the user's own certificates, and certificate
 * lookup by e-mail or by NBU code. Each private static method builds EUMarshal buffers for its
 * inputs and outputs, then calls the matching EU* native function. Most of them return that
 * function's nonzero code unchanged, turn an EUSignCPException into its errorCode and any other
 * exception into EU_ERROR_UNKNOWN, and return 0 on success. Structures that the library fills or
 * allocates are copied into managed structs first. After that, a finally block hands the buffer to
 * the matching Free*Internal helper, so the copy must happen before the release.
 */
using Android.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Common.EUSignDroid
{
	public partial class IEUSignCP
    {
        /// <summary>
        /// Reads a named storage parameter into a fixed buffer of EU_STORAGE_VALUE_MAX_LENGTH and
        /// passes isProtected to the library as 1 or 0. The value is only read back after the
        /// native call returns 0.
        /// </summary>
        private static int GetStorageParameterInternal(bool isProtected,
            string name,
            out string value)
        {
            // Set before the try so the out parameter has a value on every return path. On any
            // failure the caller therefore receives "" together with the error code.
            value = "";

            try
            {
                EUMarshal uName = new EUMarshal(name, true);
                EUMarshal uValue = new EUMarshal(EU_STORAGE_VALUE_MAX_LENGTH);
                var errCode = (int)EUGetStorageParameter(isProtected == true ? 1 : 0,
                    uName.DataPtr, uValue.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                // Reading happens only after a zero result, so the caller never sees a buffer that
                // the library did not complete.
                value = uValue.GetStringData(true, true);
            }
            catch (EUSignCPException e)
            {
                // This handler must stay before the general Exception handler. C# rejects a catch
                // for a derived exception type placed after a catch for its base type.
                return e.errorCode;
            }
            catch (Exception e)
            {
                // Any exception other than EUSignCPException is collapsed to EU_ERROR_UNKNOWN. Its
                // details are not passed on to the caller.
                return EU_ERROR_UNKNOWN;
            }

            return 0;
        }

        /// <summary>
        /// Writes a named storage parameter. It mirrors GetStorageParameterInternal, so a value
        /// stored here fits the buffer the getter allocates.
        /// </summary>
        private static int SetStorageParameterInternal(bool isProtected,
            string name,
            string value)
        {
            // Values of EU_STORAGE_VALUE_MAX_LENGTH characters or more return 2 before any native
            // memory is allocated. For example, a limit of 1024 accepts 1023 characters and
            // rejects 1024.
            if (value.Length >= EU_STORAGE_VALUE_MAX_LENGTH)
            {
                return 2;
            }

            try
            {
                EUMarshal uName = new EUMarshal(name, true);
                EUMarshal uValue = new EUMarshal(value, true);
                var errCode = (int)EUSetStorageParameter(isProtected == true ? 1 : 0,
                    uName.DataPtr, uValue.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }

            return 0;
        }

        /// <summary>
        /// Reads the OCSP access-info mode as a flag. The library writes an int-sized value, which
        /// GetBoolData turns into the bool result; enabled stays false on any error.
        /// </summary>
        private static int GetOCSPAccessInfoModeSettingsInternal(out bool enabled)
        {
            enabled = false;

            try
            {
                EUMarshal uEnabled = new EUMarshal(EUMarshal.INT_SIZE);
                var errCode = (int)EUGetOCSPAccessInfoModeSettings(uEnabled.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                enabled = uEnabled.GetBoolData(true);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }

            return 0;
        }

        /// <summary>
        /// Stores the mode as 1 or 0. There is only a general catch here, so any exception,
        /// including EUSignCPException, is reported as EU_ERROR_UNKNOWN rather than as its own
        /// error code.
        /// </summary>
        private static int SetOCSPAccessInfoModeSettingsInternal(bool enabled)
        {
            try
            {
                var errCode = (int)EUSetOCSPAccessInfoModeSettings(enabled == true ? 1 : 0);
                if (errCode != 0)
                {
                    return errCode;
                }
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }

            return 0;
        }

        /// <summary>
        /// Returns the OCSP access entry at the given position through three fixed buffers of 65,
        /// 257 and 6. These match the length limits that SetOCSPAccessInfoSettingsInternal
        /// enforces, so any stored entry fits.
        /// </summary>
        private static int EnumOCSPAccessInfoSettingsInternal(int index,
            out string issuerCN,
            out string address,
            out string port)
        {
            // A chained assignment sets all three out strings to "" so they are defined on every
            // error path.
            address = port = issuerCN = "";

            try
            {
                EUMarshal uIssuerCN = new EUMarshal(65);
                EUMarshal uAddress = new EUMarshal(257);
                EUMarshal uPort = new EUMarshal(6);
                // The index is widened to IntPtr because the native signature takes pointer-sized
                // integers.
                var errCode = (int)EUEnumOCSPAccessInfoSettings((IntPtr)index,
                    uIssuerCN.DataPtr,
                    uAddress.DataPtr,
                    uPort.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                issuerCN = uIssuerCN.GetStringData(true, true);
                address = uAddress.GetStringData(true, true);
                port = uPort.GetStringData(true, true);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }

            return 0;
        }

        /// <summary>
        /// Looks up the OCSP address and port stored for one issuer name. The output buffers are
        /// the same sizes as in the enumeration.
        /// </summary>
        private static int GetOCSPAccessInfoSettingsInternal(string issuerCN,
            out string address,
            out string port)
        {
            address = port = "";
            // Names of 65 characters or more return 2 before any native call. A 64-character name
            // is accepted and a 65-character one is rejected.
            if (issuerCN.Length >= 65)
            {
                return 2;
            }

            try
            {
                EUMarshal uIssuerCN = new EUMarshal(issuerCN, true);
                EUMarshal uAddress = new EUMarshal(257);
                EUMarshal uPort = new EUMarshal(6);
                var errCode = (int)EUGetOCSPAccessInfoSettings(uIssuerCN.DataPtr,
                    uAddress.DataPtr,
                    uPort.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                address = uAddress.GetStringData(true, true);
                port = uPort.GetStringData(true, true);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }

            return 0;
        }

        /// <summary>
        /// Stores or replaces the OCSP address and port for an issuer name, after checking all
        /// three fields against the buffer sizes the readers use.
        /// </summary>
        private static int SetOCSPAccessInfoSettingsInternal(string issuerCN,
            string address, string port)
        {
            // A single field over its limit rejects the whole call with 2. For example, port
            // "8080" (4 characters) passes, while "123456" (6 characters) fails even if the other
            // two fields are valid.
            if (issuerCN.Length >= 65 ||
                address.Length >= 257 ||
                port.Length >= 6)
            {
                return 2;
            }

            try
            {
                EUMarshal uIssuerCN = new EUMarshal(issuerCN, true);
                EUMarshal uAddress = new EUMarshal(address, true);
                EUMarshal uPort = new EUMarshal(port, true);
                var errCode = (int)EUSetOCSPAccessInfoSettings(uIssuerCN.DataPtr,
                    uAddress.DataPtr,
                    uPort.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }

            return 0;
        }

        /// <summary>
        /// Removes the OCSP entry for an issuer, with the same 64-character limit on the name as
        /// the getter and setter.
        /// </summary>
        private static int DeleteOCSPAccessInfoSettingsInternal(string issuerCN)
        {
            if (issuerCN.Length >= 65 )
            {
                return 2;
            }

            try
            {
                EUMarshal uIssuerCN = new EUMarshal(issuerCN, true);
                var errCode = (int)EUDeleteOCSPAccessInfoSettings(uIssuerCN.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }

            return 0;
        }

        /// <summary>
        /// Asks the library to refresh its file store, passing reload as 1 or 0. Like the other
        /// setting wrappers without an EUSignCPException handler, every exception becomes
        /// EU_ERROR_UNKNOWN.
        /// </summary>
        private static int RefreshFileStoreInternal(bool reload)
        {
            try
            {
                var errCode = (int)EURefreshFileStore(reload == true ? 1 : 0);
                if (errCode != 0)
                {
                    return errCode;
                }
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }

            return 0;
        }

        /// <summary>
        /// EUShowCertificates is called without inspecting a result. The method therefore returns 0
        /// unless the call throws.
        /// </summary>
        private static int ShowCertificatesInternal()
        {
            try
            {
                EUShowCertificates();
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Releases native data inside an owner-info buffer. A null buffer or a zero DataPtr is a
        /// no-op that returns 0. A nonzero context selects EUCtxFreeCertOwnerInfo; otherwise the
        /// global EUFreeCertOwnerInfo is used, which is the path taken by every caller in this
        /// file.
        /// </summary>
        private static int FreeCertOwnerInfoInternal(EUMarshal certOwnerInfo, IntPtr context = default(IntPtr))
        {
            if (certOwnerInfo == null)
            {
                return 0;
            }
            try
            {
                if (certOwnerInfo.DataPtr != IntPtr.Zero)
                {
                    if (context != IntPtr.Zero)
                    {
                        EUCtxFreeCertOwnerInfo(context, certOwnerInfo.DataPtr);
                    }
                    else
                    {
                        EUFreeCertOwnerInfo(certOwnerInfo.DataPtr);
                    }
                }
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Lets the library pick a certificate and returns its owner information. It allocates an
        /// EU_CERT_OWNER_INFO_SIZE buffer, has the library fill it, copies it into a managed
        /// struct, and releases the native contents in finally.
        /// </summary>
        private static int SelectCertInfoInternal(out EU_CERT_OWNER_INFO certOwnerInfo)
        {
            EUMarshal uCertOwnerInfoExCount = null;

            // Gives the out parameter a default struct, so callers get an empty value rather than
            // an unassigned one when an error code is returned.
            certOwnerInfo = new EU_CERT_OWNER_INFO();

            try
            {
                uCertOwnerInfoExCount = new EUMarshal(EUMarshal.EU_CERT_OWNER_INFO_SIZE);
                // The first 32-bit field is zeroed before the call so the structure does not start
                // with whatever the allocation contained.
                Marshal.WriteInt32(uCertOwnerInfoExCount.DataPtr, 0);
                var errCode = (int)EUSelectCertificateInfo(uCertOwnerInfoExCount.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                // The managed copy has to be taken here, inside the try. The finally block below
                // releases the native data this constructor reads from.
                certOwnerInfo = new EU_CERT_OWNER_INFO(uCertOwnerInfoExCount.DataPtr);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // Runs on success, on a native error and on exceptions. If the EUMarshal
                // allocation itself threw, the variable is still null and the free helper returns
                // immediately.
                FreeCertOwnerInfoInternal(uCertOwnerInfoExCount);
            }

            return 0;
        }

        /// <summary>
        /// Counts stored certificates of a subject type and subtype. Both enums are cast to int and
        /// then to IntPtr to match the pointer-sized native parameters; count stays 0 on failure.
        /// </summary>
        private static int GetCertificatesCountInternal(EU_SUBJECT_TYPE subjectType,
            EU_SUBJECT_SUB_TYPE subjectSubType,
            out int count)
        {
            count = 0;

            try
            {
                EUMarshal uCount = new EUMarshal(EUMarshal.INT_SIZE);
                var errCode = (int)EUGetCertificatesCount((System.IntPtr)(int)subjectType,
                    (System.IntPtr)(int)subjectSubType, uCount.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                count = uCount.GetIntData(true);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }

            return 0;
        }

        /// <summary>
        /// Reads the owner info of the certificate at a position among those matching the subject
        /// type and subtype. It uses the same allocate, zero, copy, free sequence as
        /// SelectCertInfoInternal.
        /// </summary>
        private static int EnumCertificatesInternal(EU_SUBJECT_TYPE subjectType,
            EU_SUBJECT_SUB_TYPE subjectSubType,
            int index, out EU_CERT_OWNER_INFO certOwnerInfo)
        {
            EUMarshal uCertOwnerInfo = null;

            certOwnerInfo = new EU_CERT_OWNER_INFO();

            try
            {
                uCertOwnerInfo = new EUMarshal(EUMarshal.EU_CERT_OWNER_INFO_SIZE);
                Marshal.WriteInt32(uCertOwnerInfo.DataPtr, 0);
                var errCode = (int)EUEnumCertificates((System.IntPtr)(int)subjectType,
                                                (System.IntPtr)(int)subjectSubType,
                                                (System.IntPtr)index, uCertOwnerInfo.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }

                // The copy is made before the finally block frees the native strings the structure
                // points to.
                certOwnerInfo = new EU_CERT_OWNER_INFO(uCertOwnerInfo.DataPtr);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                FreeCertOwnerInfoInternal(uCertOwnerInfo);
            }

            return 0;
        }

        /// <summary>
        /// Frees the contents of an EU_CERT_INFO buffer, with the same null and zero-pointer checks
        /// as the owner-info helper. There is no context variant here.
        /// </summary>
        private static int FreeCertInfoInternal(EUMarshal certInfo)
        {
            if (certInfo == null)
            {
                return 0;
            }
            try
            {
                if (certInfo.DataPtr != IntPtr.Zero)
                {
                    EUFreeCertificateInfo(certInfo.DataPtr);
                }
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Fetches full certificate information by issuer and serial. The library fills an
        /// EU_CERT_INFO_SIZE buffer, which is copied and then released through
        /// FreeCertInfoInternal.
        /// </summary>
        private static int GetCertificateInfoInternal(string issuer, string serial,
            out EU_CERT_INFO certInfo)
        {
            EUMarshal uCertInfo = null;
            certInfo = new EU_CERT_INFO();

            try
            {
                EUMarshal uIssuer = new EUMarshal(issuer, true);
                EUMarshal uSerial = new EUMarshal(serial, true);
                uCertInfo = new EUMarshal(EUMarshal.EU_CERT_INFO_SIZE);
                // The first field is zeroed before the call, as in the other structure-filling
                // wrappers.
                Marshal.WriteInt32(uCertInfo.DataPtr, 0);
                var errCode = (int)EUGetCertificateInfo(uIssuer.DataPtr,
                    uSerial.DataPtr, uCertInfo.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                certInfo = new EU_CERT_INFO(uCertInfo.DataPtr);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                FreeCertInfoInternal(uCertInfo);
            }
            return 0;
        }

        /// <summary>
        /// Frees an extended info structure. The buffer here holds only a pointer to a structure
        /// the library allocated, so the method reads that pointer with GetPointerData(false) and
        /// frees what it points to. It uses the context-specific free when a context is given.
        /// </summary>
        private static int FreeCertInfoInternalEx(EUMarshal certInfoEx, IntPtr context = default(IntPtr))
        {
            if (certInfoEx == null)
            {
                return 0;
            }
            try
            {
                // Returns early when the holder buffer was never allocated, so no pointer is read
                // from address zero.
                if (certInfoEx.DataPtr == IntPtr.Zero)
                {
                    return 0;
                }
                var dataPtr = certInfoEx.GetPointerData(false);
                if (context != IntPtr.Zero)
                {
                    EUCtxFreeCertificateInfoEx(context, dataPtr);
                }
                else
                {
                    EUFreeCertificateInfoEx(dataPtr);
                }
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Fetches extended certificate information by issuer and serial. Unlike the plain variant,
        /// the library allocates the structure itself and writes its address into a pointer-sized
        /// holder.
        /// </summary>
        private static int GetCertificateInfoExInternal(string issuer, string serial,
            out EU_CERT_INFO_EX certInfo)
        {
            EUMarshal uCertInfo = null;
            certInfo = new EU_CERT_INFO_EX();

            try
            {
                EUMarshal uIssuer = new EUMarshal(issuer, true);
                EUMarshal uSerial = new EUMarshal(serial, true);
                uCertInfo = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
                // The holder starts as IntPtr.Zero, so the slot holds a defined value until the
                // library stores an address.
                Marshal.WriteIntPtr(uCertInfo.DataPtr, IntPtr.Zero);
                var errCode = (int)EUGetCertificateInfoEx(uIssuer.DataPtr,
                    uSerial.DataPtr, uCertInfo.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                // GetPointerData(true) reads the address the library stored, and the constructor
                // copies the structure from it. FreeCertInfoInternalEx then releases that same
                // address in finally.
                certInfo = new EU_CERT_INFO_EX(uCertInfo.GetPointerData(true));
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                FreeCertInfoInternalEx(uCertInfo);
            }

            return 0;
        }

        /// <summary>
        /// Returns one certificate by issuer and serial, in string or binary form. A non-null
        /// certificateString asks for the string form, and only that ref parameter is replaced.
        /// Otherwise a non-null certificateBinary receives the bytes. For example, passing "" and
        /// null yields the string form and leaves certificateBinary null.
        /// </summary>
        private static int GetCertificateInternal(string issuer, string serial,
            ref string certificateString, ref byte[] certificateBinary)
        {
            EUMarshal uCertificateString = null;
            EUMarshal uCertificateBinary = null;

            try
            {
                EUMarshal uIssuer = new EUMarshal(issuer, true);
                EUMarshal uSerial = new EUMarshal(serial, true);
                // Both holders are given a default EUMarshal first, so their pointers can be
                // passed to the native call even for the form that was not requested.
                uCertificateString = new EUMarshal();
                uCertificateBinary = new EUMarshal();
                if (certificateString != null)
                {
                    // The first constructor argument chooses the output kind. false is read back
                    // below as a string and true as binary data with its length pointer.
                    uCertificateString = new EUMarshal(false, IntPtr.Zero);
                }
                else if (uCertificateBinary != null)
                {
                    uCertificateBinary = new EUMarshal(true, IntPtr.Zero);
                }
                var errCode = (int)EUGetCertificate(uIssuer.DataPtr,
                    uSerial.DataPtr, uCertificateString.DataPtr,
                    uCertificateBinary.DataPtr,
                    uCertificateBinary.BinaryDataLengthPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                if (certificateString != null)
                {
                    certificateString = uCertificateString.GetStringData(true, true);
                }
                else if (certificateBinary != null)
                {
                    certificateBinary = uCertificateBinary.GetBinaryData(true);
                }
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // Both holders are freed whether the call succeeded, failed or threw. A holder
                // left null by an early exception is skipped.
                if (uCertificateString != null)
                {
                    uCertificateString.FreeData();
                }

                if (uCertificateBinary != null)
                {
                    uCertificateBinary.FreeData();
                }
            }

            return 0;
        }

        /// <summary>
        /// Passes the raw certificate bytes and their length to the library's check. The result is
        /// the library's code, with 0 meaning the check passed.
        /// </summary>
        private static int CheckCertificateInternal(byte[] certificate)
        {
            try
            {
                EUMarshal uCertificate = new EUMarshal(certificate);
                var errCode = (int)EUCheckCertificate(uCertificate.DataPtr,
                                          uCertificate.DataLength);
                if (errCode != 0)
                {
                    return errCode;
                }
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Like GetCertificateInternal, this picks the string or binary output from which ref
        /// argument is non-null. It also reports an OCSP availability value from an int-sized
        /// buffer.
        /// </summary>
        private static int CheckCertificateByIssuerAndSerialExInternal(
            string issuer, string serial,
            ref string certificateString, ref byte[] certificateBinary,
            out int ocspAvailability)
        {
            EUMarshal uCertificateString = null;
            EUMarshal uCertificateBinary = null;
            ocspAvailability = 0;

            try
            {
                EUMarshal uIssuer = new EUMarshal(issuer, true);
                EUMarshal uSerial = new EUMarshal(serial, true);
                EUMarshal uOcspAvailability = new EUMarshal(EUMarshal.INT_SIZE);
                uCertificateString = new EUMarshal();
                uCertificateBinary = new EUMarshal();
                if (certificateString != null)
                {
                    uCertificateString = new EUMarshal(false, IntPtr.Zero);
                }
                else if (certificateBinary != null)
                {
                    uCertificateBinary = new EUMarshal(true, IntPtr.Zero);
                }
                var errCode = (int)EUCheckCertificateByIssuerAndSerialEx(uIssuer.DataPtr, uSerial.DataPtr,
                    uCertificateString.DataPtr, uCertificateBinary.DataPtr,
                    uCertificateBinary.BinaryDataLengthPtr, uOcspAvailability.DataPtr);
                if (errCode != 0)
                {
                    // The availability value is read even when the library returns an error, so
                    // callers receive it together with the nonzero code.
                    ocspAvailability = uOcspAvailability.GetIntData(true);
                    return errCode;
                }
                ocspAvailability = uOcspAvailability.GetIntData(true);
                if (certificateString != null)
                {
                    certificateString = uCertificateString.GetStringData(true, true);
                }
                else if (certificateBinary != null)
                {
                    certificateBinary = uCertificateBinary.GetBinaryData(true);
                }
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (uCertificateString != null)
                {
                    uCertificateString.FreeData();
                }

                if (uCertificateBinary != null)
                {
                    uCertificateBinary.FreeData();
                }
            }

            return 0;
        }

        /// <summary>
        /// Parses certificate bytes into EU_CERT_INFO. It uses the same zeroed fixed-size buffer,
        /// copy and FreeCertInfoInternal sequence as GetCertificateInfoInternal.
        /// </summary>
        private static int ParseCertificateInternal(byte[] certificate,
            out EU_CERT_INFO certInfo)
        {
            EUMarshal uCertInfo = null;
            certInfo = new EU_CERT_INFO();

            try
            {
                EUMarshal uCertificate = new EUMarshal(certificate);
                uCertInfo = new EUMarshal(EUMarshal.EU_CERT_INFO_SIZE);
                Marshal.WriteInt32(uCertInfo.DataPtr, 0);
                var errCode = (int)EUParseCertificate(uCertificate.DataPtr,
                    uCertificate.DataLength, uCertInfo.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                certInfo = new EU_CERT_INFO(uCertInfo.DataPtr);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                FreeCertInfoInternal(uCertInfo);
            }

            return 0;
        }

        /// <summary>
        /// Parses certificate bytes into the extended structure. It uses the pointer-holder pattern
        /// of GetCertificateInfoExInternal, and the address the library stores is released in
        /// finally.
        /// </summary>
        private static int ParseCertificateExInternal(byte[] certificate,
            out EU_CERT_INFO_EX certInfo)
        {
            EUMarshal uCertInfo = null;
            certInfo = new EU_CERT_INFO_EX();

            try
            {
                EUMarshal uCertificate = new EUMarshal(certificate);
                uCertInfo = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
                Marshal.WriteIntPtr(uCertInfo.DataPtr, IntPtr.Zero);
                var errCode = (int)EUParseCertificateEx(uCertificate.DataPtr,
                    uCertificate.DataLength, uCertInfo.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                certInfo = new EU_CERT_INFO_EX(uCertInfo.GetPointerData(true));
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                FreeCertInfoInternalEx(uCertInfo);
            }

            return 0;
        }

        /// <summary>
        /// Saves certificate bytes to the store. certChain true sends them to EUSaveCertificates,
        /// for data that may hold several certificates; false sends them to EUSaveCertificate.
        /// </summary>
        private static int SaveCertificateInternal(byte[] certificate, bool certChain)
        {
            try
            {
                EUMarshal uCertificate = new EUMarshal(certificate);
                int errCode;
                if (certChain)
                {
                    errCode = (int)EUSaveCertificates(uCertificate.DataPtr,
                       uCertificate.DataLength);
                }
                else
                {
                    errCode = (int)EUSaveCertificate(uCertificate.DataPtr,
                       uCertificate.DataLength);
                }
                if (errCode != 0)
                {
                    return errCode;
                }
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Asks the library whether the byte array is recognised as certificate data. 0 means yes,
        /// and any other value is the library's code.
        /// </summary>
        private static int IsCertificatesInternal(byte[] certificates)
        {
            try
            {
                EUMarshal uCertificate = new EUMarshal(certificates);
                var errCode = (int)EUIsCertificates(uCertificate.DataPtr,
                    uCertificate.DataLength);
                if (errCode != 0)
                {
                    return errCode;
                }
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Does the same check for a file, passing its name as a marshalled string.
        /// </summary>
        private static int IsCertificatesFileInternal(string fileName)
        {
            try
            {
                EUMarshal uFileName = new EUMarshal(fileName, true);
                var errCode = (int)EUIsCertificatesFile(uFileName.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Shows the user's own certificate without checking a result code. It returns 0 unless the
        /// call throws.
        /// </summary>
        private static int ShowOwnCertificateInternal()
        {
            try
            {
                EUShowOwnCertificate();
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Reads the user's own certificate at the given position into the extended structure. It
        /// uses the pointer-holder pattern and releases the library's allocation in finally.
        /// </summary>
        private static int EnumOwnCertificatesInternal(int index, out EU_CERT_INFO_EX certInfo)
        {
            EUMarshal uCertInfo = null;
            certInfo = new EU_CERT_INFO_EX();

            try
            {
                uCertInfo = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
                Marshal.WriteIntPtr(uCertInfo.DataPtr, IntPtr.Zero);
                var errCode = (int)EUEnumOwnCertificates((IntPtr)index, uCertInfo.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                certInfo = new EU_CERT_INFO_EX(uCertInfo.GetPointerData(true));
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                FreeCertInfoInternalEx(uCertInfo);
            }

            return 0;
        }

        /// <summary>
        /// Returns the user's own certificate. It uses the same rule as GetCertificateInternal: a
        /// non-null certificateString selects string output, else a non-null certificateBinary
        /// selects binary output.
        /// </summary>
        private static int GetOwnCertificateInternal(ref string certificateString,
            ref byte[] certificateBinary)
        {
            EUMarshal uCertificateString = null;
            EUMarshal uCertificateBinary = null;

            try
            {
                uCertificateBinary = new EUMarshal();
                uCertificateString = new EUMarshal();
                if (certificateString != null)
                {
                    uCertificateString = new EUMarshal(false, IntPtr.Zero);
                }
                else if (certificateBinary != null)
                {
                    uCertificateBinary = new EUMarshal(true, IntPtr.Zero);
                }
                var errCode = (int)EUGetOwnCertificate(uCertificateString.DataPtr,
                    uCertificateBinary.DataPtr,
                    uCertificateBinary.BinaryDataLengthPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                if (certificateString != null)
                {
                    certificateString = uCertificateString.GetStringData(true, true);
                }
                else if (certificateBinary != null)
                {
                    certificateBinary = uCertificateBinary.GetBinaryData(true);
                }
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // Both holders are released on every path, after any string or bytes have been
                // copied into the ref parameters.
                if (uCertificateString != null)
                {
                    uCertificateString.FreeData();
                }

                if (uCertificateBinary != null)
                {
                    uCertificateBinary.FreeData();
                }
            }
            return 0;
        }

        /// <summary>
        /// Shows the CRL list and returns 0 unless the call throws.
        /// </summary>
        private static int ShowCRLsInternal()
        {
            try
            {
                EUShowCRLs();
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Reads the number of stored CRLs from an int-sized buffer. count stays 0 when the library
        /// reports an error.
        /// </summary>
        private static int GetCRLsCountInternal(out int count)
        {
            count = 0;

            try
            {
                EUMarshal uCount = new EUMarshal(EUMarshal.INT_SIZE);
                var errCode = (int)EUGetCRLsCount(uCount.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                count = uCount.GetIntData(true);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }

            return 0;
        }

        /// <summary>
        /// Frees a CRL info buffer. Unlike the certificate free helpers, it also calls FreeData on
        /// the managed holder in finally, so the buffer itself is released even if the native free
        /// throws.
        /// </summary>
        private static int FreeCRLInfoInternal(EUMarshal crlInfo)
        {
            if (crlInfo == null)
            {
                return 0;
            }
            try
            {
                if (crlInfo.DataPtr != IntPtr.Zero)
                {
                    EUFreeCRLInfo(crlInfo.DataPtr);
                }
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                crlInfo.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Reads the CRL at a position into EU_CRL_INFO. The managed copy is made before
        /// FreeCRLInfoInternal releases both the native contents and the holder.
        /// </summary>
        private static int EnumCRLsInternal(int index, out EU_CRL_INFO crlInfo)
        {
            EUMarshal uCRLInfo = null;
            crlInfo = new EU_CRL_INFO();

            try
            {
                uCRLInfo = new EUMarshal(EUMarshal.EU_CRL_INFO_SIZE);
                Marshal.WriteInt32(uCRLInfo.DataPtr, 0);
                var errCode = (int)EUEnumCRLs((IntPtr)index, uCRLInfo.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                crlInfo = new EU_CRL_INFO(uCRLInfo.DataPtr);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                FreeCRLInfoInternal(uCRLInfo);
            }

            return 0;
        }

        /// <summary>
        /// Frees detailed CRL info. It checks for null and zero in the same way and always calls
        /// FreeData on the holder.
        /// </summary>
        private static int FreeCRLDetailedInfoInternal(EUMarshal crlDetailedInfo)
        {
            if (crlDetailedInfo == null)
            {
                return 0;
            }
            try
            {
                if (crlDetailedInfo.DataPtr != IntPtr.Zero)
                {
                    EUFreeCRLDetailedInfo(crlDetailedInfo.DataPtr);
                }
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                crlDetailedInfo.FreeData();
            }
            return 0;
        }

        /// <summary>
        /// Fetches detailed information for one CRL, identified by issuer and CRL number. The
        /// number is passed as a pointer-sized integer, and the holder is sized by the constant
        /// shown.
        /// </summary>
        private static int GetCRLDetailedInfoInternal(string issuer, int crlNumber,
            out EU_CRL_DETAILED_INFO crlDetailedInfo)
        {
            EUMarshal uCRLDetailedInfo = null;
            crlDetailedInfo = new EU_CRL_DETAILED_INFO();

            try
            {
                EUMarshal uIssuer = new EUMarshal(issuer, true);
                uCRLDetailedInfo = new EUMarshal(EU_ERROR_OCSP_SERVER_CERT_NOT_FOUND);
                Marshal.WriteInt32(uCRLDetailedInfo.DataPtr, 0);
                var errCode = (int)EUGetCRLDetailedInfo(uIssuer.DataPtr, (IntPtr)crlNumber,
                    uCRLDetailedInfo.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                // The detailed structure is copied before FreeCRLDetailedInfoInternal releases its
                // native data in finally.
                crlDetailedInfo = new EU_CRL_DETAILED_INFO(uCRLDetailedInfo.DataPtr);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                FreeCRLDetailedInfoInternal(uCRLDetailedInfo);
            }

            return 0;
        }

        /// <summary>
        /// Saves CRL bytes. isFullCRL is passed as 1 or 0 so the library can tell the CRL kind it
        /// is given.
        /// </summary>
        private static int SaveCRLInternal(bool isFullCRL, byte[] crl)
        {
            try
            {
                EUMarshal uCrl = new EUMarshal(crl);
                var errCode = (int)EUSaveCRL(isFullCRL == true ? 1 : 0, uCrl.DataPtr,
                    uCrl.DataLength);
                if (errCode != 0)
                {
                    return errCode;
                }
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Parses CRL bytes into the detailed structure. It uses the same allocation, copy and free
        /// sequence as GetCRLDetailedInfoInternal.
        /// </summary>
        private static int ParseCRLInfoInternal(byte[] crl,
            out EU_CRL_DETAILED_INFO crlDetailedInfo)
        {
            EUMarshal uCRLDetailedInfo = null;
            crlDetailedInfo = new EU_CRL_DETAILED_INFO();

            try
            {
                EUMarshal uCrl = new EUMarshal(crl);
                uCRLDetailedInfo = new EUMarshal(EU_ERROR_OCSP_SERVER_CERT_NOT_FOUND);
                Marshal.WriteInt32(uCRLDetailedInfo.DataPtr, 0);
                var errCode = (int)EUParseCRL(uCrl.DataPtr, uCrl.DataLength, uCRLDetailedInfo.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                crlDetailedInfo = new EU_CRL_DETAILED_INFO(uCRLDetailedInfo.DataPtr);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                FreeCRLDetailedInfoInternal(uCRLDetailedInfo);
            }

            return 0;
        }

        /// <summary>
        /// Finds a certificate by e-mail, key type, key usage and a point in time, and returns its
        /// issuer and serial. The integers are passed as IntPtr and onTime is marshalled as a
        /// SYSTEMTIME. The issuer buffer is EU_ISSUER_MAX_LENGTH and the serial buffer is 65.
        /// </summary>
        private static int GetCertificateByEmailInternal(string email,
            int certKeyType, int keyUsage, SYSTEMTIME onTime,
            out string issuer, out string serial)
        {
            // Unlike most wrappers here, which default to "", the outputs default to null. A
            // failed lookup therefore leaves both strings null.
            issuer = null;
            serial = null;
            try
            {
                EUMarshal uEmail = new EUMarshal(email, true);
                EUMarshal uIssuer = new EUMarshal(EU_ISSUER_MAX_LENGTH);
                EUMarshal uSerial = new EUMarshal(65);
                EUMarshal uOnTime = new EUMarshal(onTime);
                var errCode = (int)EUGetCertificateByEMail(uEmail.DataPtr,
                    (System.IntPtr)certKeyType, (System.IntPtr)keyUsage,
                    uOnTime.DataPtr, uIssuer.DataPtr, uSerial.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                issuer = uIssuer.GetStringData(true, true);
                serial = uSerial.GetStringData(true, true);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Does the same lookup keyed by an NBU code instead of an e-mail. The buffer sizes and the
        /// null defaults match GetCertificateByEmailInternal.
        /// </summary>
        private static int GetCertificateByNBUCodeInternal(string NBUCode,
            int certKeyType, int keyUsage, SYSTEMTIME onTime,
            out string issuer, out string serial)
        {
            issuer = null;
            serial = null;
            try
            {
                EUMarshal uNBUCode = new EUMarshal(NBUCode, true);
                EUMarshal uIssuer = new EUMarshal(EU_ISSUER_MAX_LENGTH);
                EUMarshal uSerial = new EUMarshal(65);
                EUMarshal uOnTime = new EUMarshal(onTime);
                var errCode = (int)EUGetCertificateByNBUCode(uNBUCode.DataPtr,
                    (System.IntPtr)certKeyType, (System.IntPtr)keyUsage,
                    uOnTime.DataPtr, uIssuer.DataPtr, uSerial.DataPtr);
                if (errCode != 0)
                {
                    return errCode;
                }
                issuer = uIssuer.GetStringData(true, true);
                serial = uSerial.GetStringData(true, true);
            }
            catch (EUSignCPException e)
            {
                return e.errorCode;
            }
            catch (Exception e)
            {
                return EU_ERROR_UNKNOWN;
            }
            return 0;
        }
    }
}
