/*
 * Wraps a native signing library for Android in static helpers that return an int status code.
 * Most helpers catch every exception and report it as a code. Each one turns its managed arguments
 * into EUMarshal buffers, calls a native entry point and checks the returned code. Only on success
 * does it read the output buffers into out or ref parameters, which are preset to defaults so that
 * a failed call still leaves defined values. RaiseError later turns a nonzero code into an
 * EUSignCPException, but only when the shared _throwExceptions flag is set; _lang picks the
 * language of the message. The two string helpers here decode and encode text with the
 * windows-1251 code page.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Common.EUSignStandard;

namespace Common.EUSignDroid
{
    public partial class IEUSignCP
    {
        /// <summary>
        /// Copies length bytes between two unmanaged blocks through a temporary managed array,
        /// because Marshal.Copy has no pointer-to-pointer overload. The length is cast to int, so
        /// it must fit in an int. The two blocks may overlap, since the temporary array holds a
        /// full copy of the source before anything is written.
        /// </summary>
        private static void CopyMemory(IntPtr destination, IntPtr source, uint length)
        {
            byte[] arr = new byte[length];
            Marshal.Copy(source, arr, 0, (int)length);
            Marshal.Copy(arr, 0, destination, (int)length);
        }

        /// <summary>
        /// Compares two arrays element by element with LINQ SequenceEqual. Two arrays of different
        /// length are unequal. A null argument throws, and CompareArraysInternal turns that into
        /// EU_ERROR_UNKNOWN.
        /// </summary>
        private static bool CompareMemory(byte[] arr1, byte[] arr2)
        {
            return arr1.SequenceEqual(arr2);
        }

        /// <summary>
        /// Reads a zero-terminated byte string from unmanaged memory and decodes it as
        /// windows-1251. Marshal.PtrToStringAnsi would decode with the process default code page
        /// instead. It returns null if anything throws, for example when the pointer cannot be read
        /// or the encoding is not available.
        /// </summary>
        private static string PtrToStringAnsi(IntPtr strPtr)
        {
            // workaround: http://stackoverflow.com/questions/4410633/how-should-i-convert-c-style-ansi-string-to-encoding-specified-by-windows-region

            try
            {
                string ansiEncoding = "windows-1251";

                // Starts a byte counter at the pointer's address and moves it forward until it
                // reaches the terminating zero. For the bytes 41 42 00 it stops two bytes past the
                // start.
                long length = strPtr.ToInt64();
                while (Marshal.ReadByte((IntPtr)length) != 0)
                {
                    length++;
                }

                // The distance from the start address to the terminator is the string length
                // without the terminator; in the 41 42 00 example it is 2.
                int totalLength = (int)(length - strPtr.ToInt64());
                // A zero byte at the very start means an empty string, so no array is allocated
                // and no decoding is done.
                if (totalLength == 0)
                {
                    return String.Empty;
                }
                byte[] data = new byte[totalLength];

                Marshal.Copy(strPtr, data, 0, totalLength);

                // Encoding.GetEncoding("windows-1251") needs a code-pages provider on runtimes
                // that do not build it in; without one this call throws and the method returns
                // null.
                return Encoding.GetEncoding(ansiEncoding).GetString(data);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Encodes a string as windows-1251 into a newly allocated unmanaged block with a trailing
        /// zero byte. The caller owns the block and must release it with Marshal.FreeHGlobal. It
        /// returns IntPtr.Zero on any exception, including a null string or a failed allocation.
        /// </summary>
        private static IntPtr StringToHGlobalAnsi(string str)
        {
            try
            {
                byte[] data = Encoding.GetEncoding("windows-1251").GetBytes(str);
                // One extra byte is reserved for the terminator. For example, "abc" encodes to 3
                // bytes, so 4 bytes are allocated.
                IntPtr hData = Marshal.AllocHGlobal(data.Length + 1);
                if (hData == IntPtr.Zero)
                {
                    return IntPtr.Zero;
                }
                Marshal.Copy(data, 0, hData, data.Length);
                // Writes the zero terminator just past the encoded bytes. AllocHGlobal does not
                // clear memory, so without this the native side would read past the string.
                Marshal.WriteByte((IntPtr)(hData.ToInt64() + data.Length), 0);
                return hData;
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Turns a status code into an EUSignCPException. It does nothing when _throwExceptions is
        /// false or when the code is EU_NO_ERROR, so the code can be passed through without
        /// checking it first.
        /// </summary>
        private static void RaiseError(int errorCode)
        {
            if (!_throwExceptions)
            {
                return;
            }

            if (errorCode == EU_NO_ERROR)
            {
                return;
            }

            string errorDescription = "";

            // The text for a library-load failure is built here rather than fetched through
            // GetErrorLangDescInternal, because that method calls into the native library.
            if (errorCode == EU_ERROR_LIBRARY_LOAD)
            {
                // A _lang of 0 is treated like UA, so an unset language gets the Ukrainian text.
                // Any language other than UA, RU, EN or 0 leaves the description empty.
                if (_lang == EU_LANG.UA || (int)_lang == 0)
                {
                    errorDescription = "Виникла помилка при завантаженні криптографічної бібліотеки";
                }
                else if (_lang == EU_LANG.RU)
                {
                    errorDescription = "Возникла ошибка при загрузке криптографической библиотеки";
                }
                else if (_lang == EU_LANG.EN)
                {
                    errorDescription = "An error has occurred while loading the cryptographic library";
                }
            }
            else
            {
                // For every other code the description comes from the native library, in the
                // language held in _lang.
                errorDescription = GetErrorLangDescInternal(errorCode, _lang);
            }

            throw new EUSignCPException(errorCode, errorDescription);
        }

        /// <summary>
        /// Passes a USB file descriptor and its descriptor bytes to SetUSBDevice. The native
        /// function returns nothing, so only an exception can make this report EU_ERROR_UNKNOWN.
        /// </summary>
        private static int SetUSBDeviceInternal(int fd, byte[] descriptors)
        {
            EUMarshal descriptorsData = new EUMarshal(descriptors);

            try
            {
                SetUSBDevice(fd, descriptorsData.DataPtr, (int)descriptorsData.DataLength);
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Loads each named native library, in array order, through the Java runtime. The first
        /// failure stops the loop and returns EU_ERROR_UNKNOWN; libraries loaded before it stay
        /// loaded.
        /// </summary>
        private static int PreLoadLibrariesInternal(string[] libraries)
        {
            int retCode;
            try
            {
                foreach (string lib in libraries)
                {
                    Java.Lang.Runtime.GetRuntime().LoadLibrary(lib);
                }
            }
            catch (Exception)
            {
                retCode = EU_ERROR_UNKNOWN;
                return retCode;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Returns the native initialize result as it is, so a native failure code reaches the
        /// caller unchanged. An exception, such as a library that is not loaded, gives
        /// EU_ERROR_UNKNOWN.
        /// </summary>
        private static int InitializeInternal()
        {
            int retCode;
            try
            {
                retCode = (int)EUInitialize();
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return retCode;
        }

        private static int FinalizeInternal()
        {
            try
            {
                EUFinalize();
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            return EU_NO_ERROR;
        }

        /// <summary>
        /// The out value is set to false before the call, so a failure reports the library as not
        /// initialized. Any nonzero native result counts as initialized.
        /// </summary>
        private static int IsInitializedInternal(out bool isInitialize)
        {
            isInitialize = false;
            try
            {
                isInitialize = EUIsInitialized() != 0;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        private static int ResetOperationInternal()
        {
            try
            {
                EUResetOperation();
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Same as ResetOperationInternal, but for the operation context pointer the caller passes
        /// in.
        /// </summary>
        private static int ResetOperationCtxInternal(IntPtr context)
        {
            try
            {
                EUResetOperationCtx(context);
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Unlike the code-returning helpers, this returns text in every case. A null native
        /// pointer gives an empty string, and an exception gives that exception's ToString text
        /// instead of a description.
        /// </summary>
        private static string GetErrorDescInternal(int error)
        {
            try
            {
                // The error code is widened to IntPtr because the native entry point takes
                // pointer-sized arguments.
                IntPtr ptr = EUGetErrorDesc((IntPtr)error);
                if (ptr == IntPtr.Zero)
                {
                    return "";
                }
                return PtrToStringAnsi(ptr);
            }
            catch (Exception exceptionObj)
            {
                return exceptionObj.ToString();
            }
        }

        /// <summary>
        /// Like GetErrorDescInternal, but passes the language enum's integer value. RaiseError uses
        /// it to build exception messages, so any failure here shows up as text inside the
        /// exception rather than as a second exception.
        /// </summary>
        private static string GetErrorLangDescInternal(int error,
            EU_LANG lang = EU_LANG.DEFAULT)
        {
            try
            {
                IntPtr buff = EUGetErrorLangDesc((IntPtr)error, (IntPtr)(int)lang);
                if (buff == IntPtr.Zero)
                {
                    return "";
                }
                return PtrToStringAnsi(buff);
            }
            catch (Exception exceptionObj)
            {
                return exceptionObj.ToString();
            }
        }

        /// <summary>
        /// Converts binary data to a string through the native EUBASE64Encode. The native side
        /// writes the result through the output marshal's pointer, and GetStringData reads it back
        /// only when the call succeeds. Both marshals are freed in finally on every path, including
        /// the early return on a native error code.
        /// </summary>
        private static int BASE64EncodeInternal(byte[] data, out string dataString)
        {
            EUMarshal dataMarshal = null;
            EUMarshal dataStringMarshal = null;
            dataString = null;

            try
            {
                dataMarshal = new EUMarshal(data);
                dataStringMarshal = new EUMarshal(false, IntPtr.Zero);

                int retCode = (int)EUBASE64Encode(
                    dataMarshal.DataPtr,
                    dataMarshal.DataLength,
                    dataStringMarshal.DataPtr);
                // On a native failure, dataString stays null and the code is returned without
                // reading the output buffer.
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                dataString = dataStringMarshal.GetStringData(
                    true,
                    true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // The null checks matter because an exception in the first constructor leaves both
                // marshals unassigned.
                if (dataMarshal != null)
                {
                    dataMarshal.FreeData();
                }
                if (dataStringMarshal != null)
                {
                    dataStringMarshal.FreeData();
                }
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// The reverse of BASE64EncodeInternal. The native side receives the input string, writes
        /// the decoded bytes and their length through the output marshal's pointers, and
        /// GetBinaryData copies them into a managed array. data stays null on any failure, and both
        /// marshals are freed in finally.
        /// </summary>
        private static int BASE64DecodeInternal(string dataString, out byte[] data)
        {
            EUMarshal dataStringMarshal = null;
            EUMarshal dataMarshal = null;
            data = null;

            try
            {
                dataStringMarshal = new EUMarshal(dataString, true);
                dataMarshal = new EUMarshal(true, IntPtr.Zero);

                int retCode = (int)EUBASE64Decode(
                    dataStringMarshal.DataPtr,
                    dataMarshal.DataPtr,
                    dataMarshal.BinaryDataLengthPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                data = dataMarshal.GetBinaryData(true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (dataStringMarshal != null)
                {
                    dataStringMarshal.FreeData();
                }
                if (dataMarshal != null)
                {
                    dataMarshal.FreeData();
                }
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Reports the comparison through the out value. It sets that value to false first, so an
        /// exception such as a null array gives false together with EU_ERROR_UNKNOWN.
        /// </summary>
        private static int CompareArraysInternal(byte[] arr1, byte[] arr2, out bool isEqual)
        {
            isEqual = false;
            try
            {
                isEqual = CompareMemory(arr1, arr2);
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Downloads a file into memory through the native library, passing the URL and file name
        /// as strings. The native side writes the content and its length through the output
        /// marshal, which is read only on success. Only the output marshal is released in finally.
        /// </summary>
        private static int DownloadFileViaHTTPInternal(string url, string fileName, out byte[] fileData)
        {
            EUMarshal fileDataMarshal = null;
            fileData = null;

            try
            {
                EUMarshal urlMarshal = new EUMarshal(url, true);
                EUMarshal fileNameMarshal = new EUMarshal(fileName, true);
                fileDataMarshal = new EUMarshal(true, IntPtr.Zero);

                int retCode = (int)EUDownloadFileViaHTTP(
                    urlMarshal.DataPtr,
                    fileNameMarshal.DataPtr,
                    fileDataMarshal.DataPtr,
                    fileDataMarshal.BinaryDataLengthPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                fileData = fileDataMarshal.GetBinaryData(true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (fileDataMarshal != null)
                {
                    fileDataMarshal.FreeData();
                }
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Fills the caller's array in place with bytes from the native generator. The array's
        /// current length sets how many bytes are produced, so the caller must size it beforehand.
        /// The array is changed only if the native call succeeds.
        /// </summary>
        private static int GeneratePRNGSequenceInternal(ref byte[] data)
        {
            EUMarshal dataMarshal = null;
            try
            {
                dataMarshal = new EUMarshal(data);

                int retCode = (int)EUGeneratePRNGSequence(dataMarshal.DataPtr, dataMarshal.DataLength);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                // Copies the generated bytes from the native buffer back into the managed array.
                // Without this the caller would get back its original contents.
                Marshal.Copy(dataMarshal.DataPtr, data, 0, data.Length);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (dataMarshal != null)
                {
                    dataMarshal.FreeData();
                }
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Defaults to true, so a failed check tells the caller that settings still need to be set.
        /// Only a strictly positive native result counts as true.
        /// </summary>
        private static int DoesNeedSetSettingsInternal(out bool setSettings)
        {
            setSettings = true;
            try
            {
                setSettings = EUDoesNeedSetSettings() > 0;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Unlike the other helpers this one is public. The native call returns no code, so only an
        /// exception gives an error.
        /// </summary>
        public static int SetSettingsInternal()
        {
            try
            {
                EUSetSettings();
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Passes the settings file path as a native string and returns the native code unchanged.
        /// </summary>
        private static int SetSettingsFilePathInternal(string path)
        {
            try
            {
                EUMarshal pathMarshal = new EUMarshal(path, true);

                int retCode = (int)EUSetSettingsFilePath(pathMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// A null regPath leaves the parameterless EUMarshal in place, and its DataPtr is passed
        /// instead of a string. The root key is widened to IntPtr.
        /// </summary>
        private static int SetSettingsRegPathInternal(int rootKey, string regPath)
        {
            try
            {
                EUMarshal regPathMarshal = new EUMarshal();

                if (regPath != null)
                {
                    regPathMarshal = new EUMarshal(regPath, true);
                }

                int retCode = (int)EUSetSettingsRegPath((IntPtr)rootKey, regPathMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// The bool is passed as 1 or 0. The native call returns nothing, so only an exception
        /// gives an error.
        /// </summary>
        private static int SetUIModeInternal(bool uiMode)
        {
            try
            {
                EUSetUIMode(uiMode ? 1 : 0);
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// The native side writes an int-sized flag into the buffer, and GetBoolData reads it only
        /// after success. offlineMode stays false on failure.
        /// </summary>
        private static int GetModeSettingsInternal(out bool offlineMode)
        {
            offlineMode = false;

            try
            {
                EUMarshal offlineModeMarshal = new EUMarshal(EUMarshal.INT_SIZE);

                int retCode = (int)EUGetModeSettings(offlineModeMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                offlineMode = offlineModeMarshal.GetBoolData(true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Unlike most setters, this one catches only the general Exception, so an
        /// EUSignCPException also becomes EU_ERROR_UNKNOWN rather than its own code.
        /// </summary>
        private static int SetModeSettingsInternal(bool offlineMode)
        {
            try
            {
                int retCode = (int)EUSetModeSettings(offlineMode ? 1 : 0);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Reads the file-store settings in one native call. The path buffer is EU_PATH_MAX_LENGTH
        /// bytes and each flag or number gets an int-sized buffer. Every out value keeps its preset
        /// default (null path, false flags, zero expire time) unless the call succeeds.
        /// </summary>
        private static int GetFileStoreSettingsInternal(
            out string path,
            out bool checkCRLs,
            out bool autoRefresh,
            out bool ownCRLsOnly,
            out bool fullAndDeltaCRLs,
            out bool autoDownloadCRLs,
            out bool saveLoadedCerts,
            out int expireTime)
        {
            path = null;
            checkCRLs = autoRefresh = ownCRLsOnly =
                fullAndDeltaCRLs = autoDownloadCRLs = saveLoadedCerts = false;
            expireTime = 0;

            try
            {
                EUMarshal pathMarshal = new EUMarshal(EU_PATH_MAX_LENGTH);
                EUMarshal checkCRLsMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal autoRefreshMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal ownCRLsOnlyMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal fullAndDeltaCRLsMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal autoDownloadCRLsMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal saveLoadedCertsMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal expireTimeMarshal = new EUMarshal(EUMarshal.INT_SIZE);

                int retCode = (int)EUGetFileStoreSettings(pathMarshal.DataPtr,
                    checkCRLsMarshal.DataPtr,
                    autoRefreshMarshal.DataPtr,
                    ownCRLsOnlyMarshal.DataPtr,
                    fullAndDeltaCRLsMarshal.DataPtr,
                    autoDownloadCRLsMarshal.DataPtr,
                    saveLoadedCertsMarshal.DataPtr,
                    expireTimeMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                // Values are read only after a successful native call, so the buffers' contents
                // are never used on failure.
                path = pathMarshal.GetStringData(true, true);
                checkCRLs = checkCRLsMarshal.GetBoolData(true);
                autoRefresh = autoRefreshMarshal.GetBoolData(true);
                ownCRLsOnly = ownCRLsOnlyMarshal.GetBoolData(true);
                fullAndDeltaCRLs = fullAndDeltaCRLsMarshal.GetBoolData(true);
                autoDownloadCRLs = autoDownloadCRLsMarshal.GetBoolData(true);
                saveLoadedCerts = saveLoadedCertsMarshal.GetBoolData(true);
                expireTime = expireTimeMarshal.GetIntData(true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// A path whose length is EU_PATH_MAX_LENGTH or more is rejected before any native call,
        /// which keeps it and its terminator within the size the getter's buffer uses. A null path
        /// throws here, because this check runs before the try.
        /// </summary>
        private static int SetFileStoreSettingsInternal(
            string path,
            bool checkCRLs,
            bool autoRefresh,
            bool ownCRLsOnly,
            bool fullAndDeltaCRLs,
            bool autoDownloadCRLs,
            bool saveLoadedCerts,
            int expireTime)
        {
            if (path.Length >= EU_PATH_MAX_LENGTH)
            {
                return EU_ERROR_BAD_PARAMETER;
            }

            try
            {
                EUMarshal pathMarshal = new EUMarshal(
                    path,
                    true);

                // Each flag becomes 1 or 0, and the expire time is widened to IntPtr, to match the
                // pointer-sized native parameters.
                int retCode = (int)EUSetFileStoreSettings(pathMarshal.DataPtr,
                    checkCRLs ? 1 : 0,
                    autoRefresh ? 1 : 0,
                    ownCRLsOnly ? 1 : 0,
                    fullAndDeltaCRLs ? 1 : 0,
                    autoDownloadCRLs ? 1 : 0,
                    saveLoadedCerts ? 1 : 0,
                    (IntPtr)expireTime);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Reads the proxy settings into fixed buffers: 257 bytes for the address, 6 for the port,
        /// and 65 each for the user and password. String out values default to empty and flags to
        /// false, so a failure leaves empty strings rather than nulls.
        /// </summary>
        private static int GetProxySettingsInternal(
            out bool useProxy,
            out bool anonymous,
            out string address,
            out string port,
            out string user,
            out string password,
            out bool savePassword)
        {
            useProxy = anonymous = savePassword = false;
            address = port = user = password = "";

            try
            {
                EUMarshal useProxyMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal anonymousMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal addressMarshal = new EUMarshal(257);
                EUMarshal portMarshal = new EUMarshal(6);
                EUMarshal userMarshal = new EUMarshal(65);
                EUMarshal passwordMarshal = new EUMarshal(65);
                EUMarshal savePasswordMarshal = new EUMarshal(EUMarshal.INT_SIZE);

                int retCode = (int)EUGetProxySettings(useProxyMarshal.DataPtr,
                    anonymousMarshal.DataPtr,
                    addressMarshal.DataPtr,
                    portMarshal.DataPtr,
                    userMarshal.DataPtr,
                    passwordMarshal.DataPtr,
                    savePasswordMarshal.DataPtr);

                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                useProxy = useProxyMarshal.GetBoolData(true);
                anonymous = anonymousMarshal.GetBoolData(true);
                address = addressMarshal.GetStringData(true, true);
                port = portMarshal.GetStringData(true, true);
                user = userMarshal.GetStringData(true, true);
                password = passwordMarshal.GetStringData(true, true);
                savePassword = savePasswordMarshal.GetBoolData(true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        private static int SetProxySettingsInternal(
            bool useProxy,
            bool anonymous,
            string address,
            string port,
            string user,
            string password,
            bool savePassword)
        {
            // Each string must be shorter than its getter buffer so that the terminator fits. For
            // example, port "8080" has length 4 and passes, while a 6-character port is rejected
            // with EU_ERROR_BAD_PARAMETER. Any null string throws here, before the try, instead of
            // returning a code.
            if (address.Length >= 257 ||
                port.Length >= 6 ||
                user.Length >= 65 ||
                password.Length >= 65)
            {
                return EU_ERROR_BAD_PARAMETER;
            }

            try
            {
                EUMarshal addressMarshal = new EUMarshal(address, true);
                EUMarshal portMarshal = new EUMarshal(port, true);
                EUMarshal userMarshal = new EUMarshal(user, true);
                EUMarshal passwordMarshal = new EUMarshal(password, true);

                int retCode = (int)EUSetProxySettings(useProxy ? 1 : 0,
                    anonymous ? 1 : 0,
                    addressMarshal.DataPtr,
                    portMarshal.DataPtr,
                    userMarshal.DataPtr,
                    passwordMarshal.DataPtr,
                    savePassword ? 1 : 0);

                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Same pattern as GetProxySettingsInternal: two int flags, then the address and port read
        /// from 257-byte and 6-byte buffers after a successful call.
        /// </summary>
        private static int GetOCSPSettingsInternal(
            out bool useOCSP,
            out bool beforeStore,
            out string address,
            out string port)
        {
            useOCSP = beforeStore = false;
            address = port = "";

            try
            {
                EUMarshal useOCSPMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal beforeStoreMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal addressMarshal = new EUMarshal(257);
                EUMarshal portMarshal = new EUMarshal(6);

                int retCode = (int)EUGetOCSPSettings(useOCSPMarshal.DataPtr,
                    beforeStoreMarshal.DataPtr,
                    addressMarshal.DataPtr,
                    portMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                useOCSP = useOCSPMarshal.GetBoolData(true);
                beforeStore = beforeStoreMarshal.GetBoolData(true);
                address = addressMarshal.GetStringData(true, true);
                port = portMarshal.GetStringData(true, true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        private static int SetOCSPSettingsInternal(
            bool useOCSP,
            bool beforeStore,
            string address,
            string port)
        {
            // Uses the same size limits as the getter buffers; an address of 257 characters or
            // more, or a port of 6 or more, is rejected before marshalling.
            if (address.Length >= 257 ||
                port.Length >= 6)
            {
                return EU_ERROR_BAD_PARAMETER;
            }

            try
            {
                EUMarshal addressMarshal = new EUMarshal(address, true);
                EUMarshal portMarshal = new EUMarshal(port, true);

                int retCode = (int)EUSetOCSPSettings(useOCSP ? 1 : 0,
                    beforeStore ? 1 : 0,
                    addressMarshal.DataPtr,
                    portMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Reads the time-stamp flag, address and port. The address and port use the same 257-byte
        /// and 6-byte buffers as the other server settings.
        /// </summary>
        private static int GetTSPSettingsInternal(out bool getStamps,
            out string address,
            out string port)
        {
            getStamps = false;
            address = port = "";

            try
            {
                EUMarshal getStampsMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal addressMarshal = new EUMarshal(257);
                EUMarshal portMarshal = new EUMarshal(6);

                int retCode = (int)EUGetTSPSettings(getStampsMarshal.DataPtr,
                    addressMarshal.DataPtr,
                    portMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                getStamps = getStampsMarshal.GetBoolData(true);
                address = addressMarshal.GetStringData(true, true);
                port = portMarshal.GetStringData(true, true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        private static int SetTSPSettingsInternal(
            bool getStamps,
            string address,
            string port)
        {
            // Applies the same address and port length limits as the other server setters, before
            // any native call.
            if (address.Length >= 257 ||
                port.Length >= 6)
            {
                return EU_ERROR_BAD_PARAMETER;
            }

            try
            {
                EUMarshal addressMarshal = new EUMarshal(address, true);
                EUMarshal portMarshal = new EUMarshal(port, true);

                int retCode = (int)EUSetTSPSettings(getStamps ? 1 : 0,
                    addressMarshal.DataPtr,
                    portMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Reads the LDAP settings. The order of the native arguments (flag, address, port,
        /// anonymous flag, user, password) differs from the proxy getter, so the buffers must be
        /// passed in exactly this order.
        /// </summary>
        private static int GetLDAPSettingsInternal(out bool useLDAP,
            out string address,
            out string port,
            out bool anonymous,
            out string user,
            out string password)
        {
            useLDAP = anonymous = false;
            address = port = user = password = "";

            try
            {
                EUMarshal useLDAPMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal addressMarshal = new EUMarshal(257);
                EUMarshal portMarshal = new EUMarshal(6);
                EUMarshal anonymousMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal userMarshal = new EUMarshal(65);
                EUMarshal passwordMarshal = new EUMarshal(65);

                int retCode = (int)EUGetLDAPSettings(useLDAPMarshal.DataPtr,
                    addressMarshal.DataPtr,
                    portMarshal.DataPtr,
                    anonymousMarshal.DataPtr,
                    userMarshal.DataPtr,
                    passwordMarshal.DataPtr);

                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                useLDAP = useLDAPMarshal.GetBoolData(true);
                address = addressMarshal.GetStringData(true, true);
                port = portMarshal.GetStringData(true, true);
                anonymous = anonymousMarshal.GetBoolData(true);
                user = userMarshal.GetStringData(true, true);
                password = passwordMarshal.GetStringData(true, true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        private static int SetLDAPSettingsInternal(bool useLDAP,
            string address,
            string port,
            bool anonymous,
            string user,
            string password)
        {
            // Rejects any string that would not fit its getter buffer together with its
            // terminator: address below 257, port below 6, user and password below 65.
            if (address.Length >= 257 ||
                port.Length >= 6 ||
                user.Length >= 65 ||
                password.Length >= 65)
            {
                return EU_ERROR_BAD_PARAMETER;
            }

            try
            {
                EUMarshal addressMarshal = new EUMarshal(address, true);
                EUMarshal portMarshal = new EUMarshal(port, true);
                EUMarshal userMarshal = new EUMarshal(user, true);
                EUMarshal passwordMarshal = new EUMarshal(password, true);

                int retCode = (int)EUSetLDAPSettings(useLDAP ? 1 : 0,
                    addressMarshal.DataPtr,
                    portMarshal.DataPtr,
                    anonymous ? 1 : 0,
                    userMarshal.DataPtr,
                    passwordMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Reads the CMP settings. The common name comes back through a 65-byte buffer, the same
        /// size used for user names and passwords.
        /// </summary>
        private static int GetCMPSettingsInternal(out bool useCMP,
            out string address,
            out string port,
            out string commonName)
        {
            useCMP = false;
            address = port = commonName = "";

            try
            {
                EUMarshal useCMPMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal addressMarshal = new EUMarshal(257);
                EUMarshal portMarshal = new EUMarshal(6);
                EUMarshal commonNameMarshal = new EUMarshal(65);

                int retCode = (int)EUGetCMPSettings(useCMPMarshal.DataPtr,
                    addressMarshal.DataPtr,
                    portMarshal.DataPtr,
                    commonNameMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                useCMP = useCMPMarshal.GetBoolData(true);
                address = addressMarshal.GetStringData(true, true);
                port = portMarshal.GetStringData(true, true);
                commonName = commonNameMarshal.GetStringData(true, true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        private static int SetCMPSettingsInternal(bool useCMP,
            string address,
            string port,
            string commonName)
        {
            // The common name follows the 65-byte limit, so a value of 65 characters or more is
            // rejected like an oversized user name.
            if (address.Length >= 257 ||
                port.Length >= 6 ||
                commonName.Length >= 65)
            {
                return EU_ERROR_BAD_PARAMETER;
            }

            try
            {
                EUMarshal addressMarshal = new EUMarshal(address, true);
                EUMarshal portMarshal = new EUMarshal(port, true);
                EUMarshal commonNameMarshal = new EUMarshal(commonName, true);

                int retCode = (int)EUSetCMPSettings(useCMP ? 1 : 0,
                    addressMarshal.DataPtr,
                    portMarshal.DataPtr,
                    commonNameMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// The native call fills two output strings: a common name in a 65-byte buffer and a DNS
        /// value in a 257-byte buffer. Both stay empty if it fails.
        /// </summary>
        private static int SelectCMPServerInternal(out string commonName,
            out string dns)
        {
            commonName = dns = "";

            try
            {
                EUMarshal commonNameMarshal = new EUMarshal(65);
                EUMarshal dnsMarshal = new EUMarshal(257);

                int retCode = (int)EUSelectCMPServer(commonNameMarshal.DataPtr,
                    dnsMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                commonName = commonNameMarshal.GetStringData(true, true);
                dns = dnsMarshal.GetStringData(true, true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Defaults are set first (source type OPERATOR, showErrors true, both indices 0, empty
        /// password), so these are what the caller sees when the native call fails.
        /// </summary>
        private static int GetPrivateKeyMediaSettingsInternal(
            out EU_KEY_MEDIA_SOURCE_TYPE sourceType,
            out bool showErrors,
            out int typeIndex,
            out int devIndex,
            out string password)
        {
            sourceType = EU_KEY_MEDIA_SOURCE_TYPE.OPERATOR;
            showErrors = true;
            typeIndex = devIndex = 0;
            password = "";

            try
            {
                EUMarshal sourceTypeMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal showErrorsMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal typeIndexMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal devIndexMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                EUMarshal passwordMarshal = new EUMarshal(65);

                int retCode = (int)EUGetPrivateKeyMediaSettings(
                    sourceTypeMarshal.DataPtr,
                    showErrorsMarshal.DataPtr,
                    typeIndexMarshal.DataPtr,
                    devIndexMarshal.DataPtr,
                    passwordMarshal.DataPtr);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }

                // The raw int from the native buffer is cast straight to the enum, so a value that
                // has no named member is kept as it is.
                sourceType =
                    (EU_KEY_MEDIA_SOURCE_TYPE)sourceTypeMarshal.GetIntData(true);
                showErrors = showErrorsMarshal.GetBoolData(true);
                typeIndex = typeIndexMarshal.GetIntData(true);
                devIndex = devIndexMarshal.GetIntData(true);
                password = passwordMarshal.GetStringData(true, true);
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        private static int SetPrivateKeyMediaSettingsInternal(
            EU_KEY_MEDIA_SOURCE_TYPE sourceType,
            bool showErrors,
            int typeIndex,
            int devIndex,
            string password)
        {
            // Negative indices are rejected along with passwords of 65 characters or more, so only
            // non-negative indices reach the IntPtr conversions below.
            if (password.Length >= 65 || typeIndex < 0 || devIndex < 0)
            {
                return EU_ERROR_BAD_PARAMETER;
            }

            try
            {
                EUMarshal passwordMarshal = new EUMarshal(password, true);

                // The source type goes through its int value before widening to IntPtr, matching
                // how the getter reads it back as an int.
                int retCode = (int)EUSetPrivateKeyMediaSettings(
                    (IntPtr)(int)sourceType,
                    showErrors ? 1 : 0,
                    (IntPtr)typeIndex,
                    (IntPtr)devIndex,
                    passwordMarshal.DataPtr);

                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }

        /// <summary>
        /// Passes one named runtime parameter to the native library together with the value's
        /// buffer and length. The value's runtime type decides how it is laid out.
        /// </summary>
        private static int SetRuntimeParameterInternal(string parameterName,
            object parameterValue)
        {
            try
            {
                EUMarshal parameterNameMarshal = new EUMarshal(parameterName, true);
                EUMarshal parameterValueMarshal = new EUMarshal();

                // A bool is stored as a 4-byte int of 1 or 0. For true, the buffer holds the int 1
                // and its DataLength is passed as the size.
                if (parameterValue is bool)
                {
                    bool boolValue = (bool)parameterValue;
                    parameterValueMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                    Marshal.WriteInt32(parameterValueMarshal.DataPtr, boolValue ? 1 : 0);
                }
                else if (parameterValue is int)
                {
                    int intValue = (int)parameterValue;
                    parameterValueMarshal = new EUMarshal(EUMarshal.INT_SIZE);
                    Marshal.WriteInt32(parameterValueMarshal.DataPtr, intValue);
                }
                else if (parameterValue is string)
                {
                    // A value of any type other than bool, int or string leaves the parameterless
                    // EUMarshal from above, and its pointer and length are passed unchanged.
                    parameterValueMarshal = new EUMarshal((string)parameterValue, true);
                }

                int retCode = (int)EUSetRuntimeParameter(
                    parameterNameMarshal.DataPtr,
                    parameterValueMarshal.DataPtr,
                    parameterValueMarshal.DataLength);
                if (retCode != EU_NO_ERROR)
                {
                    return retCode;
                }
            }
            catch (EUSignCPException exceptionObj)
            {
                return exceptionObj.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }

            return EU_NO_ERROR;
        }
    }
}
