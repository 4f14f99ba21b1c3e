/*
 * Exposes settings, certificate, CRL, key-media and private-key operations as static methods of
 * IEUSignCP, most of them forwarding their arguments to a matching ...Internal method of the same
 * class. Nearly every wrapper compares the returned code with IEUSignCPAPI.EU_ERROR_NONE and
 * passes any other value to RaiseError. Wrappers typed int then return the code, void ones drop
 * it, and bool ones return an out flag instead. SetThrowExceptions writes the _throwExceptions and
 * _lang static fields shared across the class. GetOwnEnvelopCertificate runs its own loop over the
 * internal enumeration, and every key-generation variant funnels into GeneratePrivateKeyInternal
 * with different fixed flags.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.OS;
using Common.EUSignStandard;
using System.Runtime.CompilerServices;

namespace Common.EUSignDroid
{
    public partial class IEUSignCP
    {
        /// <summary>
        /// Returns nothing, so a failing reset is reported only through RaiseError, and the code
        /// itself is dropped after that call.
        /// </summary>
        public static void ResetOperation()
        {
            int res = ResetOperationInternal();
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
        }

        /// <summary>
        /// Works like ResetOperation but passes the caller's context handle through unchanged to
        /// the internal call.
        /// </summary>
        public static void ResetOperationCtx(IntPtr context)
        {
            int res = ResetOperationCtxInternal(context);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
        }

        /// <summary>
        /// Passes the code straight through with no EU_ERROR_NONE check, so describing an error
        /// never itself leads to a RaiseError call.
        /// </summary>
        public static String GetErrorDesc(int error)
        {
            return GetErrorDescInternal(error);
        }

        /// <summary>
        /// Works like GetErrorDesc but adds a language. Omitting lang uses EU_LANG.DEFAULT, the
        /// same default that SetThrowExceptions takes.
        /// </summary>
        public static String GetErrorLangDesc(int error, EU_LANG lang = EU_LANG.DEFAULT)
        {
            return GetErrorLangDescInternal(error, lang);
        }

        /// <summary>
        /// Follows the pattern of most int-returning wrappers below. The result arrives through the
        /// out parameter, and the returned int is EU_ERROR_NONE on success, or the failing code
        /// once RaiseError has returned.
        /// </summary>
        public static int BASE64Encode(byte[] data, out String dataString)
        {
            int res = BASE64EncodeInternal(data, out dataString);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }

        /// <summary>
        /// Reverses BASE64Encode. Because data is an out parameter, the internal call must assign
        /// it whenever it returns, so the caller's variable is set even when the code is not
        /// EU_ERROR_NONE.
        /// </summary>
        public static int BASE64Decode(String dataString, out byte[] data)
        {
            int res = BASE64DecodeInternal(dataString, out data);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }

        /// <summary>
        /// Returns the comparison flag rather than the code, so a failed comparison reaches the
        /// caller only through RaiseError. If RaiseError returns normally, bEqual is whatever the
        /// internal call assigned.
        /// </summary>
        public static bool CompareArrays(byte[] arr1, byte[] arr2)
        {
            int res;
            bool bEqual;
            res = CompareArraysInternal(arr1, arr2, out bEqual);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return bEqual;
        }

        public static int DownloadFileViaHTTP(String url, String fileName, out byte[] fileData)
        {
            int res = DownloadFileViaHTTPInternal(url, fileName, out fileData);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }

        /// <summary>
        /// data is passed by ref, so the internal call works on the caller's array variable and may
        /// fill or replace it. The caller reads the result from the same variable.
        /// </summary>
        public static int GeneratePRNGSequence(ref byte[] data)
        {
            int res = GeneratePRNGSequenceInternal(ref data);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }

        /// <summary>
        /// Only stores the two values in the shared static fields and calls nothing else. The new
        /// values matter only to code that later reads _throwExceptions and _lang, not to calls
        /// that have already finished.
        /// </summary>
        public static void SetThrowExceptions(bool throwExceptions, EU_LANG lang = EU_LANG.DEFAULT)
        {
            _throwExceptions = throwExceptions;
            _lang = lang;
        }

        /// <summary>
        /// Returns the internal flag instead of the code, so an error is visible to the caller only
        /// through RaiseError. If that returns, b keeps what the internal call set.
        /// </summary>
        public static bool DoesNeedSetSettings()
        {
            int res;
            bool b;
            res = DoesNeedSetSettingsInternal(out b);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return b;
        }

        /// <summary>
        /// This is a void wrapper: a failing code goes to RaiseError and is then discarded, with no
        /// return value to inspect.
        /// </summary>
        public static void SetSettings()
        {
            int res = SetSettingsInternal();
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
        }

        public static int SetSettingsFilePath(String settingsFilePath)
        {
            int res = SetSettingsFilePathInternal(settingsFilePath);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// rootKey and regPath are forwarded untouched, and this wrapper makes no range check on
        /// rootKey.
        /// </summary>
        public static int SetSettingsRegPath(int rootKey, String regPath)
        {
            int res = SetSettingsRegPathInternal(rootKey, regPath);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Returns nothing, so a failure to switch the UI mode surfaces only through RaiseError.
        /// </summary>
        public static void SetUIMode(bool uiMode)
        {
            int res = SetUIModeInternal(uiMode);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
        }

        /// <summary>
        /// The Get/Set pairs from here on mirror each other. Each Get fills its out parameters in
        /// the same order in which the matching Set takes them, so values read here can be passed
        /// back positionally to SetModeSettings, and likewise for the file store, proxy, OCSP, TSP,
        /// LDAP, CMP, key media, storage and OCSP access info pairs.
        /// </summary>
        public static int GetModeSettings(out bool offlineMode)
        {
            int res = GetModeSettingsInternal(out offlineMode);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int SetModeSettings(bool offlineMode)
        {
            int res = SetModeSettingsInternal(offlineMode);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Eight values are filled by a single internal call. As out parameters, all of them are
        /// assigned whenever GetFileStoreSettingsInternal returns, including when it returns an
        /// error code.
        /// </summary>
        public static int GetFileStoreSettings(out String path, out bool checkCRLs, out bool autoRefresh, out bool ownCRLsOnly,
            out bool fullAndDeltaCRLs, out bool autoDownloadCRLs, out bool saveLoadedCerts, out int expireTime)
        {
            int res = GetFileStoreSettingsInternal(out path, out checkCRLs, out autoRefresh, out ownCRLsOnly,
            out fullAndDeltaCRLs, out autoDownloadCRLs, out saveLoadedCerts, out expireTime);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// expireTime is the only int among the file store values. It is forwarded as given, with
        /// no range check in this wrapper.
        /// </summary>
        public static int SetFileStoreSettings(String path, bool checkCRLs, bool autoRefresh, bool ownCRLsOnly,
            bool fullAndDeltaCRLs, bool autoDownloadCRLs, bool saveLoadedCerts, int expireTime)
        {
            int res = SetFileStoreSettingsInternal(path, checkCRLs, autoRefresh, ownCRLsOnly, fullAndDeltaCRLs, autoDownloadCRLs, saveLoadedCerts, expireTime);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// port is a String here, not an int, as it also is in the OCSP, TSP, LDAP, CMP and OCSP
        /// access info settings below.
        /// </summary>
        public static int GetProxySettings(out bool useProxy, out bool anonymous, out String address, out String port, out String user, out String password, out bool savePassword)
        {
            int res = GetProxySettingsInternal(out useProxy, out anonymous, out address, out port, out user, out password, out savePassword);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int SetProxySettings(bool useProxy, bool anonymous, String address, String port, String user, String password, bool savePassword)
        {
            int res = SetProxySettingsInternal(useProxy, anonymous, address, port, user, password, savePassword);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int GetOCSPSettings(out bool useOCSP, out bool beforeStore, out String address, out String port)
        {
            int res = GetOCSPSettingsInternal(out useOCSP, out beforeStore, out address, out port);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// address and port are forwarded together with the two flags, and this wrapper does not
        /// check them against useOCSP.
        /// </summary>
        public static int SetOCSPSettings(bool useOCSP, bool beforeStore, String address, String port)
        {
            int res = SetOCSPSettingsInternal(useOCSP, beforeStore, address, port);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int GetTSPSettings(out bool getStamps, out String address, out String port)
        {
            int res = GetTSPSettingsInternal(out getStamps, out address, out port);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int SetTSPSettings(bool getStamps, String address, String port)
        {
            int res = SetTSPSettingsInternal(getStamps, address, port);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Unlike the proxy pair, where anonymous comes before address, LDAP places anonymous after
        /// address and port. Positional callers must follow this order in both Get and Set.
        /// </summary>
        public static int GetLDAPSettings(out bool useLDAP, out String address, out String port, out bool anonymous, out String user, out String password)
        {
            int res = GetLDAPSettingsInternal(out useLDAP, out address, out port, out anonymous, out user, out password);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int SetLDAPSettings(bool useLDAP, String address, String port, bool anonymous, String user, String password)
        {
            int res = SetLDAPSettingsInternal(useLDAP, address, port, anonymous, user, password);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int GetCMPSettings(out bool useCMP, out String address, out String port, out String commonName)
        {
            int res = GetCMPSettingsInternal(out useCMP, out address, out port, out commonName);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int SetCMPSettings(bool useCMP, String address, String port, String commonName)
        {
            int res = SetCMPSettingsInternal(useCMP, address, port, commonName);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Takes no input; commonName and dns both come only from the internal call.
        /// </summary>
        public static int SelectCMPServer(out String commonName, out String dns)
        {
            int res = SelectCMPServerInternal(out commonName, out dns);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int GetPrivateKeyMediaSettings(out EU_KEY_MEDIA_SOURCE_TYPE sourceType, out bool showErrors, out int typeIndex, out int devIndex, out String password)
        {
            int res = GetPrivateKeyMediaSettingsInternal(out sourceType, out showErrors, out typeIndex, out devIndex, out password);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// sourceType, typeIndex and devIndex are forwarded unchanged. typeIndex and devIndex are
        /// plain ints with no bounds check here.
        /// </summary>
        public static int SetPrivateKeyMediaSettings(EU_KEY_MEDIA_SOURCE_TYPE sourceType, bool showErrors, int typeIndex, int devIndex, String password)
        {
            int res = SetPrivateKeyMediaSettingsInternal(sourceType, showErrors, typeIndex, devIndex, password);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Two overloads share this name, and the compiler picks the bool or int version from the
        /// static type of parameterValue. So a literal true and a literal 1 reach different
        /// internal overloads.
        /// </summary>
        public static int SetRuntimeParameter(String parameterName, bool parameterValue)
        {
            int res = SetRuntimeParameterInternal(parameterName, parameterValue);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int SetRuntimeParameter(String parameterName, int parameterValue)
        {
            int res = SetRuntimeParameterInternal(parameterName, parameterValue);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// isProtected and name are forwarded unchanged. The value comes back through the out
        /// parameter.
        /// </summary>
        public static int GetStorageParameter(bool isProtected, String name, out String value)
        {
            int res = GetStorageParameterInternal(isProtected, name, out value);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int SetStorageParameter(bool isProtected, String name, String value)
        {
            int res = SetStorageParameterInternal(isProtected, name, value);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int GetOCSPAccessInfoModeSettings(out bool enabled)
        {
            int res = GetOCSPAccessInfoModeSettingsInternal(out enabled);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int SetOCSPAccessInfoModeSettings(bool enabled)
        {
            int res = SetOCSPAccessInfoModeSettingsInternal(enabled);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// A caller looping over index learns that the list has ended only from a non-success code.
        /// This wrapper sends that code to RaiseError too, unlike the private loop in
        /// GetOwnEnvelopCertificate.
        /// </summary>
        public static int EnumOCSPAccessInfoSettings(int index, out String issuerCN, out String address, out String port)
        {
            int res = EnumOCSPAccessInfoSettingsInternal(index, out issuerCN, out address, out port);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// issuerCN is the lookup value shared by this method, SetOCSPAccessInfoSettings and
        /// DeleteOCSPAccessInfoSettings below.
        /// </summary>
        public static int GetOCSPAccessInfoSettings(String issuerCN, out String address, out String port)
        {
            int res = GetOCSPAccessInfoSettingsInternal(issuerCN, out address, out port);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int SetOCSPAccessInfoSettings(String issuerCN, String address, String port)
        {
            int res = SetOCSPAccessInfoSettingsInternal(issuerCN, address, port);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int DeleteOCSPAccessInfoSettings(String issuerCN)
        {
            int res = DeleteOCSPAccessInfoSettingsInternal(issuerCN);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// reload is forwarded unchanged to the internal refresh.
        /// </summary>
        public static int RefreshFileStore(bool reload)
        {
            int res = RefreshFileStoreInternal(reload);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static void ShowCertificates()
        {
            int res = ShowCertificatesInternal();
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
        }

        public static int SelectCertInfo(out EU_CERT_OWNER_INFO certOwnerInfo)
        {
            int res = SelectCertInfoInternal(out certOwnerInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Takes the same subjectType and subjectSubType pair as EnumCertificates. A caller that
        /// counts first and then enumerates index 0 through count-1 needs identical pairs in both
        /// calls for the numbers to line up.
        /// </summary>
        public static int GetCertificatesCount(EU_SUBJECT_TYPE subjectType, EU_SUBJECT_SUB_TYPE subjectSubType, out int count)
        {
            int res = GetCertificatesCountInternal(subjectType, subjectSubType, out count);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int EnumCertificates(EU_SUBJECT_TYPE subjectType, EU_SUBJECT_SUB_TYPE subjectSubType, int index, out EU_CERT_OWNER_INFO certOwnerInfo)
        {
            int res = EnumCertificatesInternal(subjectType, subjectSubType, index, out certOwnerInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// issuer and serial together select the certificate, as they also do in
        /// GetCertificateInfoEx, GetCertificate and CheckCertificateByIssuerAndSerialEx.
        /// </summary>
        public static int GetCertificateInfo(String issuer, String serial, out EU_CERT_INFO certInfo)
        {
            int res = GetCertificateInfoInternal(issuer, serial, out certInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int GetCertificateInfoEx(String issuer, String serial, out EU_CERT_INFO_EX certInfoEx)
        {
            int res = GetCertificateInfoExInternal(issuer, serial, out certInfoEx);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// certificate is an out parameter, but the internal call takes it by ref, so it must be
        /// definitely assigned first.
        /// </summary>
        public static int GetCertificate(String issuer, String serial, out byte[] certificate)
        {
            int res;
            String fileName = null;
            // The array starts empty, so if the internal call leaves it untouched, the caller gets
            // a zero-length array rather than null.
            certificate = new byte[0];
            // fileName starts null and is passed by ref. Whatever the internal call writes into it
            // is discarded when this method returns.
            res = GetCertificateInternal(issuer, serial, ref fileName, ref certificate);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int CheckCertificate(byte[] certificate)
        {
            int res = CheckCertificateInternal(certificate);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }

        /// <summary>
        /// Uses the same ref setup as GetCertificate, with a discarded fileName and an empty
        /// starting array. ocspAvailability is an out parameter filled directly by the internal
        /// call.
        /// </summary>
        public static int CheckCertificateByIssuerAndSerialEx(String issuer, String serial, out byte[] certificate, out int ocspAvailability)
        {
            int res;
            String fileName = null;
            certificate = new byte[0];
            res = CheckCertificateByIssuerAndSerialExInternal(issuer, serial, ref fileName, ref certificate, out ocspAvailability);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Delegates to the Ex version and discards ocspAvailability. The error check and the
        /// RaiseError call happen inside the Ex method, so this method has no check of its own and
        /// a failure is reported once.
        /// </summary>
        public static int CheckCertificateByIssuerAndSerial(String issuer, String serial, out byte[] certificate)
        {
            int ocspAvailability;
            return CheckCertificateByIssuerAndSerialEx(issuer, serial, out certificate, out ocspAvailability);
        }

        /// <summary>
        /// ParseCertificate and ParseCertificateEx work on raw bytes rather than issuer and serial.
        /// They fill EU_CERT_INFO and EU_CERT_INFO_EX respectively.
        /// </summary>
        public static int ParseCertificate(byte[] certificate, out EU_CERT_INFO certInfo)
        {
            int res = ParseCertificateInternal(certificate, out certInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int ParseCertificateEx(byte[] certificate, out EU_CERT_INFO_EX certInfo)
        {
            int res = ParseCertificateExInternal(certificate, out certInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// SaveCertificate and SaveCertificates call the same internal method and differ only in
        /// the bool they pass: false here, true in SaveCertificates.
        /// </summary>
        public static int SaveCertificate(byte[] certificate)
        {
            int res = SaveCertificateInternal(certificate, false);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int SaveCertificates(byte[] certificates)
        {
            int res = SaveCertificateInternal(certificates, true);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// The returned code is both the result and the error. Any value other than EU_ERROR_NONE
        /// also goes to RaiseError, as in IsCertificatesFile.
        /// </summary>
        public static int IsCertificates(byte[] certificates)
        {
            int res = IsCertificatesInternal(certificates);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int IsCertificatesFile(String fileName)
        {
            int res = IsCertificatesFileInternal(fileName);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static void ShowOwnCertificate()
        {
            int res = ShowOwnCertificateInternal();
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
        }

        /// <summary>
        /// A non-success code, including the one that ends the enumeration, is sent to RaiseError.
        /// GetOwnEnvelopCertificate avoids this by calling the internal method directly.
        /// </summary>
        public static int EnumOwnCertificates(int index, out EU_CERT_INFO_EX certInfo)
        {
            int res = EnumOwnCertificatesInternal(index, out certInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Uses the same ref setup as GetCertificate: fileName starts null and is dropped, and
        /// certificate starts as an empty array.
        /// </summary>
        public static int GetOwnCertificate(out byte[] certificate)
        {
            int res;
            String fileName = null;
            certificate = new byte[0];
            res = GetOwnCertificateInternal(ref fileName, ref certificate);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Returns the issuer and serial of the first own certificate, in enumeration order, whose
        /// publicKeyType equals the requested type and whose key usage includes key agreement.
        /// </summary>
        public static int GetOwnEnvelopCertificate(int publicKeyType, out String issuer, out String serial)
        {
            int res;
            EU_CERT_INFO_EX certInfo;
            int index = 0;
            // Both strings start empty and are overwritten only on a match, so empty strings are
            // the result when nothing matches.
            issuer = "";
            serial = "";
            // index counts up from 0 with no upper bound. The loop ends only when the internal
            // enumeration returns a non-success code or a match is found.
            for (; ; index++)
            {
                // This calls the internal method, not the public wrapper, so the code that ends the
                // enumeration is returned and does not go through RaiseError.
                res = EnumOwnCertificatesInternal(index, out certInfo);
                if (res != IEUSignCPAPI.EU_ERROR_NONE)
                    break;

                // A certificate of another public key type is skipped, and the loop moves on to
                // the next index.
                if (certInfo.publicKeyType != publicKeyType)
                    continue;
                // This is a mask test: every bit of EU_KEY_USAGE_KEY_AGREEMENT must be set in
                // keyUsageType, and other usage bits do not matter. With mask m, a value of m | x
                // passes, while a value that has none of m's bits ANDs to 0 and is skipped.
                if ((certInfo.keyUsageType & EU_KEY_USAGE_KEY_AGREEMENT) != EU_KEY_USAGE_KEY_AGREEMENT)
                    continue;

                issuer = certInfo.issuer;
                serial = certInfo.serial;
                break;
            }
            // res is EU_ERROR_NONE after a match, because the break follows a successful
            // enumeration. Otherwise res is the code that ended the loop, returned without any
            // RaiseError call, so callers must check it before using issuer and serial.
            return res;
        }

        public static void ShowCRLs()
        {
            int res = ShowCRLsInternal();
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
        }

        /// <summary>
        /// Returns the count through the out parameter, while the int result is the status code, as
        /// in GetCertificatesCount.
        /// </summary>
        public static int GetCRLsCount(out int count)
        {
            int res = GetCRLsCountInternal(out count);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int EnumCRLs(int index, out EU_CRL_INFO crlInfo)
        {
            int res = EnumCRLsInternal(index, out crlInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// A CRL is selected here by issuer plus crlNumber, not by serial.
        /// </summary>
        public static int GetCRLDetailedInfo(String issuer, int crlNumber, out EU_CRL_DETAILED_INFO crlDetailedInfo)
        {
            int res = GetCRLDetailedInfoInternal(issuer, crlNumber, out crlDetailedInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// isFullCRL is forwarded with the bytes. The file store's fullAndDeltaCRLs setting is a
        /// separate value and is not read by this wrapper.
        /// </summary>
        public static int SaveCRL(bool isFullCRL, byte[] crl)
        {
            int res = SaveCRLInternal(isFullCRL, crl);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Calls ParseCRLInfoInternal, whose name differs from this wrapper's. It fills the same
        /// EU_CRL_DETAILED_INFO type that GetCRLDetailedInfo returns.
        /// </summary>
        public static int ParseCRL(byte[] crl, out EU_CRL_DETAILED_INFO crlDetailedInfo)
        {
            int res = ParseCRLInfoInternal(crl, out crlDetailedInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Has the same shape as GetCertificateByNBUCode: a lookup string plus certKeyType,
        /// keyUsage and onTime, yielding an issuer and serial that GetCertificate or
        /// GetCertificateInfo can take.
        /// </summary>
        public static int GetCertificateByEmail(String email, int certKeyType, int keyUsage, SYSTEMTIME onTime, out String issuer, out String serial)
        {
            int res = GetCertificateByEmailInternal(email, certKeyType, keyUsage, onTime, out issuer, out serial);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int GetCertificateByNBUCode(String NBUCode, int certKeyType, int keyUsage, SYSTEMTIME onTime, out String issuer, out String serial)
        {
            int res = GetCertificateByNBUCodeInternal(NBUCode, certKeyType, keyUsage, onTime, out issuer, out serial);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// The server names and ports are forwarded as two separate arrays. This wrapper does not
        /// check that their lengths match, and the same holds for the LDAP variant below.
        /// </summary>
        public static int GetCertificatesByKeyInfo(byte[] privKeyInfo, String[] CMPServers, String[] CMPServersPorts, out byte[] certificates)
        {
            int res = GetCertificatesByKeyInfoInternal(privKeyInfo, CMPServers, CMPServersPorts, out certificates);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// edrpouCode, certKeyType and keyUsage are forwarded together with the two LDAP arrays.
        /// The certificates come back as a single byte array.
        /// </summary>
        public static int GetCertificatesFromLDAPByEDRPOUCode(String edrpouCode, int certKeyType, int keyUsage, String[] LDAPServers, String[] LDAPServersPorts, out byte[] certificates)
        {
            int res = GetCertificatesFromLDAPByEDRPOUCodeInternal(edrpouCode, certKeyType, keyUsage, LDAPServers, LDAPServersPorts, out certificates);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int GetCRInfo(byte[] request, out EU_CR_INFO crInfo)
        {
            int res = GetCRInfoInternal(request, out crInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// The Ex version adds only a caption string. Both versions fill an EU_KEY_MEDIA of the
        /// type that ReadPrivateKey and CtxReadPrivateKey take.
        /// </summary>
        public static int GetPrivatekeyMedia(out EU_KEY_MEDIA keyMedia)
        {
            int res = GetPrivatekeyMediaInternal(out keyMedia);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int GetPrivatekeyMediaEx(String caption, out EU_KEY_MEDIA keyMedia)
        {
            int res = GetPrivatekeyMediaExInternal(caption, out keyMedia);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int EnumKeyMediaTypes(int typeIndex, out String typeDescription)
        {
            int res = EnumKeyMediaTypesInternal(typeIndex, out typeDescription);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// The typeIndex used with EnumKeyMediaTypes is also the first argument here, so devices
        /// are enumerated within one media type.
        /// </summary>
        public static int EnumKeyMediaDevices(int typeIndex, int deviceIndex, out String deviceDescription)
        {
            int res = EnumKeyMediaDevicesInternal(typeIndex, deviceIndex, out deviceDescription);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Returns the flag rather than the code. If RaiseError returns after a failure, the caller
        /// gets whatever the internal call assigned to privateKeyReaded.
        /// </summary>
        public static bool IsPrivateKeyReaded()
        {
            int res;
            bool privateKeyReaded;
            res = IsPrivateKeyReadedInternal(out privateKeyReaded);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return privateKeyReaded;
        }

        public static void ResetPrivateKey()
        {
            int res = ResetPrivateKeyInternal();
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
        }

        /// <summary>
        /// The four non-context readers differ in their input: a key media description, bytes with
        /// a password, a file name with a password, or no input at all. Each of them fills an
        /// EU_CERT_OWNER_INFO.
        /// </summary>
        public static int ReadPrivateKey(EU_KEY_MEDIA keyMedia, out EU_CERT_OWNER_INFO certOwnerInfo)
        {
            int res = ReadPrivateKeyInternal(keyMedia, out certOwnerInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int ReadPrivateKeyBinary(byte[] privateKey, String password, out EU_CERT_OWNER_INFO certOwnerInfo)
        {
            int res = ReadPrivateKeyBinaryInternal(privateKey, password, out certOwnerInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int ReadPrivateKeyFile(String privateKeyFileName, String password, out EU_CERT_OWNER_INFO certOwnerInfo)
        {
            int res = ReadPrivateKeyFileInternal(privateKeyFileName, password, out certOwnerInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int ReadFixedPrivateKey(out EU_CERT_OWNER_INFO certOwnerInfo)
        {
            int res = ReadFixedPrivateKeyInternal(out certOwnerInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Takes the privateKeyContext handle that the CtxReadPrivateKey methods return through
        /// out. It returns nothing, so a failing code reaches the caller only through RaiseError.
        /// </summary>
        public static void CtxFreePrivateKey(IntPtr privateKeyContext)
        {
            int res = CtxFreePrivateKeyInternal(privateKeyContext);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
        }

        /// <summary>
        /// Unlike the non-context readers, the context readers take a context handle and hand back
        /// a separate privateKeyContext handle through out. That handle is the one
        /// CtxFreePrivateKey takes.
        /// </summary>
        public static int CtxReadPrivateKey(IntPtr context, EU_KEY_MEDIA keyMedia, out IntPtr privateKeyContext, out EU_CERT_OWNER_INFO certOwnerInfo)
        {
            int res = CtxReadPrivateKeyInternal(context, keyMedia, out privateKeyContext, out certOwnerInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int CtxReadPrivateKeyBinary(IntPtr context, byte[] privateKey, String password, out IntPtr privKeyContext, out EU_CERT_OWNER_INFO certOwnerInfo)
        {
            int res = CtxReadPrivateKeyBinaryInternal(context, privateKey, password, out privKeyContext, out certOwnerInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int CtxReadPrivateKeyFile(IntPtr context, String privateKeyFileName, String password, out IntPtr privateKeyContext, out EU_CERT_OWNER_INFO certOwnerInfo)
        {
            int res = CtxReadPrivateKeyFileInternal(context, privateKeyFileName, password, out privateKeyContext, out certOwnerInfo);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// The two IsHardwareKeyMedia overloads differ in the leading bool. This one passes false
        /// together with the caller's keyMedia.
        /// </summary>
        public static int IsHardwareKeyMedia(EU_KEY_MEDIA keyMedia, out bool isHardware)
        {
            int res = IsHardwareKeyMediaInternal(false, keyMedia, out isHardware);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Passes true together with a freshly constructed default EU_KEY_MEDIA that the caller
        /// never sees.
        /// </summary>
        public static int IsHardwareKeyMedia(out bool isHardware)
        {
            EU_KEY_MEDIA keyMedia = new EU_KEY_MEDIA();
            int res = IsHardwareKeyMediaInternal(true, keyMedia, out isHardware);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Mirrors IsHardwareKeyMedia: false with the caller's keyMedia here, true with a
        /// default-constructed one in the parameterless overload.
        /// </summary>
        public static int IsPrivateKeyExists(EU_KEY_MEDIA keyMedia, out bool isExists)
        {
            int res = IsPrivateKeyExistsInternal(false, keyMedia, out isExists);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        public static int IsPrivateKeyExists(out bool isExists)
        {
            EU_KEY_MEDIA keyMedia = new EU_KEY_MEDIA();
            int res = IsPrivateKeyExistsInternal(true, keyMedia, out isExists);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);
            return res;
        }

        /// <summary>
        /// Every key-generation variant below calls GeneratePrivateKeyInternal and differs only in
        /// a few ways. The first flag is true only in the GUI variants, and the second flag comes
        /// from the caller only in the SilentlyEx overloads. The third flag is true where userInfo
        /// and extKeyUsages are supplied, and privKey reaches the caller only in the BLOB variants.
        /// This variant uses the caller's keyMedia with all three flags false.
        /// </summary>
        public static int GeneratePrivateKeySilently(EU_KEY_MEDIA keyMedia,
           int UAKeysType, int UADSKeysSpec, int UAKEPKeysSpec, String UAParamsPath,
           int internationalKeysType, int internationalKeysSpec, String internationalParamsPath,
           ref byte[] privKeyInfo,
           ref byte[] UARequest, ref String UAReqFileName,
           ref byte[] UAKEPRequest, ref String UAKEPReqFileName,
           ref byte[] internationalRequest, ref String internationalReqFileName)
        {
            int res;
            // privKey is local and starts null. Whatever the internal call writes into it is
            // dropped, so only privKeyInfo and the request outputs reach the caller.
            byte[] privKey = null;
            // An empty EU_USER_INFO and a null extKeyUsages go with the false third flag, so no
            // user details or extended key usages are supplied.
            res = GeneratePrivateKeyInternal(false, false, keyMedia,
                UAKeysType, UADSKeysSpec, UAKEPKeysSpec, UAParamsPath,
                internationalKeysType, internationalKeysSpec, internationalParamsPath,
                false, new EU_USER_INFO(), null, ref privKey, ref privKeyInfo,
                ref UARequest, ref UAReqFileName,
                ref UAKEPRequest, ref UAKEPReqFileName,
                ref internationalRequest, ref internationalReqFileName);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }

        public static int GeneratePrivateKeyGUI(
           int UAKeysType, int UADSKeysSpec, int UAKEPKeysSpec, String UAParamsPath,
           int internationalKeysType, int internationalKeysSpec, String internationalParamsPath,
           ref byte[] privKeyInfo,
           ref byte[] UARequest, ref String UAReqFileName,
           ref byte[] UAKEPRequest, ref String UAKEPReqFileName,
           ref byte[] internationalRequest, ref String internationalReqFileName)
        {
            int res;
            // Both the key media and the user info are freshly constructed defaults, so the caller
            // supplies neither of them.
            EU_KEY_MEDIA keyMedia = new EU_KEY_MEDIA();
            EU_USER_INFO userInfo = new EU_USER_INFO();
            byte[] privKey = null;
            res = GeneratePrivateKeyInternal(true, false, keyMedia,
                UAKeysType, UADSKeysSpec, UAKEPKeysSpec, UAParamsPath,
                internationalKeysType, internationalKeysSpec, internationalParamsPath,
                false, userInfo, null, ref privKey, ref privKeyInfo,
                ref UARequest, ref UAReqFileName,
                ref UAKEPRequest, ref UAKEPReqFileName,
                ref internationalRequest, ref internationalReqFileName);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }

        public static int GeneratePrivateKeyBLOB(String password,
            int UAKeysType, int UADSKeysSpec, int UAKEPKeysSpec, String UAParamsPath,
            int internationalKeysType, int internationalKeysSpec, String internationalParamsPath,
            ref byte[] privKey, ref byte[] privKeyInfo,
            ref byte[] UARequest, ref String UAReqFileName,
            ref byte[] UAKEPRequest, ref String UAKEPReqFileName,
            ref byte[] internationalRequest, ref String internationalReqFileName)
        {
            int res;
            // The key media is built from 0, 0 and the password. The caller's privKey is passed by
            // ref, so the generated key bytes come back to the caller, unlike in the Silently and
            // GUI variants.
            EU_KEY_MEDIA keyMedia = new EU_KEY_MEDIA(0, 0, password);
            res = GeneratePrivateKeyInternal(false, false, keyMedia,
                UAKeysType, UADSKeysSpec, UAKEPKeysSpec, UAParamsPath,
                internationalKeysType, internationalKeysSpec, internationalParamsPath,
                false, new EU_USER_INFO(), null, ref privKey, ref privKeyInfo,
                ref UARequest, ref UAReqFileName,
                ref UAKEPRequest, ref UAKEPReqFileName,
                ref internationalRequest, ref internationalReqFileName);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }

        /// <summary>
        /// Works like GeneratePrivateKeyGUI but passes the caller's userInfo and extKeyUsages and
        /// sets the third flag to true.
        /// </summary>
        public static int GeneratePrivateKeyGUIEx(
            int UAKeysType, int UADSKeysSpec, int UAKEPKeysSpec, String UAParamsPath,
            int internationalKeysType, int internationalKeysSpec, String internationalParamsPath,
            EU_USER_INFO userInfo, String extKeyUsages,
            ref byte[] privKeyInfo,
            ref byte[] UARequest, ref String UAReqFileName,
            ref byte[] UAKEPRequest, ref String UAKEPReqFileName,
            ref byte[] internationalRequest, ref String internationalReqFileName)
        {
            int res;
            EU_KEY_MEDIA keyMedia = new EU_KEY_MEDIA();
            byte[] privKey = null;
            res = GeneratePrivateKeyInternal(true, false, keyMedia,
                UAKeysType, UADSKeysSpec, UAKEPKeysSpec, UAParamsPath,
                internationalKeysType, internationalKeysSpec, internationalParamsPath,
                true, userInfo, extKeyUsages, ref privKey, ref privKeyInfo,
                ref UARequest, ref UAReqFileName,
                ref UAKEPRequest, ref UAKEPReqFileName,
                ref internationalRequest, ref internationalReqFileName);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }

        /// <summary>
        /// Combines the BLOB key media, built from 0, 0 and the password, with the caller's privKey
        /// by ref, plus userInfo and extKeyUsages under a true third flag.
        /// </summary>
        public static int GeneratePrivateKeyBLOBEx(String password,
            int UAKeysType, int UADSKeysSpec, int UAKEPKeysSpec, String UAParamsPath,
            int internationalKeysType, int internationalKeysSpec, String internationalParamsPath,
            EU_USER_INFO userInfo, String extKeyUsages,
            ref byte[] privKey, ref byte[] privKeyInfo,
            ref byte[] UARequest, ref String UAReqFileName,
            ref byte[] UAKEPRequest, ref String UAKEPReqFileName,
            ref byte[] internationalRequest, ref String internationalReqFileName)
        {
            int res;
            EU_KEY_MEDIA keyMedia = new EU_KEY_MEDIA(0, 0, password);
            res = GeneratePrivateKeyInternal(false, false, keyMedia,
                UAKeysType, UADSKeysSpec, UAKEPKeysSpec, UAParamsPath,
                internationalKeysType, internationalKeysSpec, internationalParamsPath,
                true, userInfo, extKeyUsages, ref privKey, ref privKeyInfo,
                ref UARequest, ref UAReqFileName,
                ref UAKEPRequest, ref UAKEPReqFileName,
                ref internationalRequest, ref internationalReqFileName);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }

        public static int GeneratePrivateKeySilentlyEx(EU_KEY_MEDIA keyMedia, bool formatKeyMedia,
            int UAKeysType, int UADSKeysSpec, int UAKEPKeysSpec, String UAParamsPath,
            int internationalKeysType, int internationalKeysSpec, String internationalParamsPath,
            ref byte[] privKeyInfo,
            ref byte[] UARequest, ref String UAReqFileName,
            ref byte[] UAKEPRequest, ref String UAKEPReqFileName,
            ref byte[] internationalRequest, ref String internationalReqFileName)
        {
            int res;
            byte[] privKey = null;

            // formatKeyMedia is forwarded in the second position, where every non-SilentlyEx
            // variant passes false.
            res = GeneratePrivateKeyInternal(false, formatKeyMedia, keyMedia,
                UAKeysType, UADSKeysSpec, UAKEPKeysSpec, UAParamsPath,
                internationalKeysType, internationalKeysSpec, internationalParamsPath,
                false, new EU_USER_INFO(), null, ref privKey, ref privKeyInfo,
                ref UARequest, ref UAReqFileName,
                ref UAKEPRequest, ref UAKEPReqFileName,
                ref internationalRequest, ref internationalReqFileName);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }

        /// <summary>
        /// Unlike GeneratePrivateKeyGUIEx and GeneratePrivateKeyBLOBEx, this overload places
        /// internationalParamsPath after userInfo and extKeyUsages. Because extKeyUsages and
        /// internationalParamsPath are both strings, positional callers must keep this order, or
        /// the two values are swapped without a compile error.
        /// </summary>
        public static int GeneratePrivateKeySilentlyEx(EU_KEY_MEDIA keyMedia, bool formatKeyMedia,
            int UAKeysType, int UADSKeysSpec, int UAKEPKeysSpec, String UAParamsPath,
            int internationalKeysType, int internationalKeysSpec, EU_USER_INFO userInfo,
            String extKeyUsages, String internationalParamsPath,
            ref byte[] privKeyInfo,
            ref byte[] UARequest, ref String UAReqFileName,
            ref byte[] UAKEPRequest, ref String UAKEPReqFileName,
            ref byte[] internationalRequest, ref String internationalReqFileName)
        {
            int res;
            byte[] privKey = null;
            // The caller's formatKeyMedia, userInfo and extKeyUsages are all forwarded, with the
            // third flag true. privKey stays local and is dropped, as in the other non-BLOB
            // variants.
            res = GeneratePrivateKeyInternal(false, formatKeyMedia, keyMedia,
                UAKeysType, UADSKeysSpec, UAKEPKeysSpec, UAParamsPath,
                internationalKeysType, internationalKeysSpec, internationalParamsPath,
                true, userInfo, extKeyUsages, ref privKey, ref privKeyInfo,
                ref UARequest, ref UAReqFileName,
                ref UAKEPRequest, ref UAKEPReqFileName,
                ref internationalRequest, ref internationalReqFileName);
            if (res != IEUSignCPAPI.EU_ERROR_NONE)
                RaiseError(res);

            return res;
        }
    }
}
