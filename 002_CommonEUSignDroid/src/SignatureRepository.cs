/*
 * Wraps the process-wide IEUSignCP library for signing, verifying, loading keys, secure client
 * gates and hardware key discovery. Each operation first calls initialize and then setSettings.
 * Both return early once their work is done, so repeated calls are cheap. Sign and SecureConnect
 * load a private key only when the library holds none; that loaded key is shared state until
 * ResetPrivateKey clears it. EUSettings supplies the offline flag and certification-centre
 * addresses, and its NeedResetSettings flag decides whether the configuration is applied again.
 * For USB, InitUsb asks the user for device permission; the receiver then gives the device to the
 * library and HardwareKeyPlugged is raised.
 */
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using EUSignStandardCommon;
using EUSignStandardCommon.Model;
using Plugin.SimpleLogger;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.EUSignDroid
{
    public class SignatureRepository : ISignatureRepository
    {
        public SignatureRepository()
        {

        }

        /// <summary>
        /// Raised from the UsbReceiver handler wired in InitUsb, after the library has been given a
        /// permitted USB device.
        /// </summary>
        public event EventHandler<EventArgs> HardwareKeyPlugged;

        public string GetStorageDirectory()
        {
            // GetExternalFilesDir can return null when external storage is unavailable; in that
            // case the internal FilesDir is used. This directory holds osplm.ini and the
            // certificate file store.
            return Android.App.Application.Context.GetExternalFilesDir(null)?.AbsolutePath ?? Android.App.Application.Context.FilesDir.AbsolutePath;
        }
        public bool IsPrivateKeyReaded()
        {
            // Short-circuit: the key state is asked for only after the library reports it is
            // initialized.
            return IEUSignCP.IsInitialized() && IEUSignCP.IsPrivateKeyReaded();
        }
        public void Initialize()
        {
            // The order matters: setSettings does nothing unless the library is already
            // initialized.
            initialize();
            setSettings();
        }

        #region PrivateMethods

        /// <summary>
        /// If initialization fails, the error is only logged and not returned. setSettings then
        /// returns at once because IsInitialized stays false.
        /// </summary>
        private void initialize()
        {
            CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Initialize - Start");
            if (IEUSignCP.IsInitialized())
            {
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Initialize - End");
                return;
            }

            var result = IEUSignCP.Initialize();
            if (result != IEUSignCP.EU_ERROR_NONE)
            {
                string error = IEUSignCP.GetErrorDesc(result);
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Initialize - Error: {error}");
                return;
            }
            CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Initialize - End");
        }

        private void setSettings()
        {
            if (!IEUSignCP.IsInitialized())
            {
                return;
            }
            CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS SetSettings - Start");
            // The configuration is applied only when this flag is set. The flag is cleared below
            // only after the whole chain succeeds, so a failed step makes the next call retry
            // every step.
            if (!EUSignStandardCommon.Helpers.EUSettings.NeedResetSettings)
            {
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS SetSettings - End");                
                return;
            }

            string dir = GetStorageDirectory();
            string iniPath = dir + "/osplm.ini";
            // An empty osplm.ini is created when missing, before the library is pointed at the
            // directory.
            if (!File.Exists(iniPath))
            {
                File.Create(iniPath).Dispose();
            }
            int result = IEUSignCP.SetSettingsFilePath(dir);

            string certDir = dir;
            if (!Directory.Exists(certDir))
            {
                Directory.CreateDirectory(certDir);
            }
            // Certificates are kept in the same directory as the settings file.
            result = IEUSignCP.SetFileStoreSettings(certDir, false, true, false, false, false, true, 3600);

            // Each later setting runs only if the one before returned EU_ERROR_NONE. The first
            // failing code stays in result and is logged below.
            if (result == IEUSignCP.EU_ERROR_NONE)
            {
                result = IEUSignCP.SetProxySettings(false, false, "", "", "", "", false);
                if (result == IEUSignCP.EU_ERROR_NONE)
                {
                    var isOffLine = EUSignStandardCommon.Helpers.EUSettings.IsOfflineMode;
                    var kcc = EUSignStandardCommon.Helpers.EUSettings.CertificationCenter;
                    // TSP, OCSP and CMP are turned on only when not in offline mode. Their
                    // addresses come from the selected certification-centre settings.
                    result = IEUSignCP.SetTSPSettings(!isOffLine, kcc.TspAddress, kcc.TspPort);
                    if (result == IEUSignCP.EU_ERROR_NONE)
                    {
                        result = IEUSignCP.SetOCSPSettings(!isOffLine, true, kcc.OcspAccessPointAddress, kcc.ocspAccessPointPort);
                        if (result == IEUSignCP.EU_ERROR_NONE)
                        {
                            result = IEUSignCP.SetLDAPSettings(false, "", "", true, "", "");
                            if (result == IEUSignCP.EU_ERROR_NONE)
                            {
                                // An empty CMP port falls back to "80".
                                var cmpPort = string.IsNullOrEmpty(kcc.CmpPort) ? "80" : kcc.CmpPort;
                                result = IEUSignCP.SetCMPSettings(!isOffLine, kcc.CmpAddress, cmpPort, "");
                                if (result == IEUSignCP.EU_ERROR_NONE)
                                {
                                    IEUSignCP.SetModeSettings(isOffLine);
                                    if (result == IEUSignCP.EU_ERROR_NONE)
                                    {
                                        EUSignStandardCommon.Helpers.EUSettings.NeedResetSettings = false;
                                    }

                                }
                            }

                        }
                    }
                }

            }

            if (result != IEUSignCP.EU_ERROR_NONE)
            {
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS SetSettings - Error: {IEUSignCP.GetErrorDesc(result)}");
                return;
            }
            CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS SetSettings - End");
        }

        /// <summary>
        /// Loads a key into the library. A PrivateKey is read from its stored binary KeyData; a
        /// HardwareKey is opened from its type and device indexes. Success depends only on
        /// ownerInfo.filled.
        /// </summary>
        private EUResultBase readPrivateKey(KeyBase key, string password)
        {
            CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS ReadPrivateKey - Start");
            string error = string.Empty;
            IEUSignCP.EU_CERT_OWNER_INFO ownerInfo = new IEUSignCP.EU_CERT_OWNER_INFO();
            try
            {
                if (key is PrivateKey)
                {
                    CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS ReadPrivateKeyBinary - Start");
                    IEUSignCP.ReadPrivateKeyBinary((key as PrivateKey).KeyData, password, out ownerInfo);
                    CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS ReadPrivateKeyBinary - End");
                }
                else if (key is HardwareKey)
                {
                    CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS ReadPrivateKey Hardware - Start");
                    var hardwareKey = key as HardwareKey;
                    var keymedia = new IEUSignCP.EU_KEY_MEDIA(hardwareKey.TypeIndex, hardwareKey.DeviceIndex, password);
                    IEUSignCP.ReadPrivateKey(keymedia, out ownerInfo);
                    CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS ReadPrivateKey Hardware - End");
                }

                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Save Owner Certificate - Start");
                // After loading, the owner's certificate is saved to the library's store whenever
                // one is returned.
                IEUSignCP.GetOwnCertificate(out byte[] cert);
                if (null != cert)
                {
                    IEUSignCP.SaveCertificate(cert);
                }
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Save Owner Certificate - End");
            }
            catch (Exception ex)
            {
                error = ex.Message;
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS ReadPrivateKey - Error: {error}");
            }
            var filled = ownerInfo.filled;
            // Example: an exception gives an error result holding its message. No exception but an
            // unfilled owner info gives EUError.PrivateKeyNotLoaded. A filled owner info returns
            // Success even if a later step threw.
            var result = string.IsNullOrEmpty(error) ? new EUResultBase(EUError.PrivateKeyNotLoaded) : new EUResultBase(error);
            CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS ReadPrivateKey - End");
            if (!filled)
            {
                return result;
            }
            return new EUResultBase() { Success = true };
        }

        /// <summary>
        /// Unlike Sign and SecureConnect, this always reads the given key, even when one is already
        /// loaded.
        /// </summary>
        public EUResultBase ReadPrivateKey(KeyBase key, string password)
        {
            this.initialize();
            this.setSettings();

            return readPrivateKey(key, password);
        }

        /// <summary>
        /// Returns null when the library left the info unfilled; Sign and Verify turn null into an
        /// error result.
        /// </summary>
        private SignatureInfo getSignatureInfo(IEUSignCP.EU_SIGN_INFO euSignInfo)
        {
            if (euSignInfo.filled)
            {
                return new SignatureInfo
                {
                    DateSign = new DateTime(euSignInfo.time.wYear, euSignInfo.time.wMonth, euSignInfo.time.wDay, euSignInfo.time.wHour, euSignInfo.time.wMinute, euSignInfo.time.wSecond, euSignInfo.time.wMilliseconds),
                    UserSign = euSignInfo.subjFullName,
                    Email = euSignInfo.subjEMail,
                    Post = euSignInfo.subjTitle,
                    Organization = euSignInfo.subjOrg,
                    City = euSignInfo.subjLocality,
                    OrganizationStateCode = euSignInfo.subjEDRPOUCode,
                    UserStateCode = euSignInfo.subjDRFOCode,
                    KeyCertificationCenter = euSignInfo.issuerCN,
                    KeyNumber = euSignInfo.serial

                };
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Signs the data and then verifies the new signature against the same data, only to get
        /// the signer details returned with it.
        /// </summary>
        public SignatureResult Sign(byte[] fileData, KeyBase key, string password)
        {
            CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Sign - Start");

            string sign;
            IEUSignCP.EU_SIGN_INFO euSignInfo;
            try
            {
                initialize();

                setSettings();
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS IsPrivateKeyReaded - Start");
                // When a key is already loaded, the key and password arguments are not used.
                // ResetPrivateKey clears the loaded key so the next call reads the given one.
                if (!IEUSignCP.IsPrivateKeyReaded())
                {                    
                    var resReadKey = readPrivateKey(key, password);
                    if (!resReadKey.Success)
                    {
                        return new SignatureResult(resReadKey.Error);
                    }
                }
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS IsPrivateKeyReaded - End");

                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS SignData - Start");                
                IEUSignCP.SignData(fileData, out sign);
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS SignData - End");

                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS VerifyData - Start");            
                IEUSignCP.VerifyData(fileData, sign, out euSignInfo);
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS VerifyData - End");
            }
            catch (Exception ex)
            {
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Sign - Error:{ex.Message}");
                return new SignatureResult(ex.Message);
            }

            var signatureInfo = getSignatureInfo(euSignInfo);

            CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Sign - End");

            // The signature is returned only when verification filled the sign info; otherwise the
            // result carries EUError.SignNotCreated.
            return signatureInfo != null ? new SignatureResult(sign, signatureInfo) : new SignatureResult(EUError.SignNotCreated);
        }

        /// <summary>
        /// Needs no private key. The signer details come from VerifyData, and an unfilled result
        /// gives EUError.NoPrivateKeysFound.
        /// </summary>
        public SignatureResult Verify(string signature, byte[] fileData)
        {
            CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Verify - Start");
            IEUSignCP.EU_SIGN_INFO euSignInfo;
            try
            {
                initialize();
                setSettings();                
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS VerifyData - Start");
                IEUSignCP.VerifyData(fileData, signature, out euSignInfo);
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS VerifyData - End");
            }
            catch (Exception ex)
            {
                CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Verify - Error: {ex.Message}");
                return new SignatureResult(ex.Message);
            }
            var signInfo = getSignatureInfo(euSignInfo);

            CrossSimpleLogger.Current.Info($"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Verify - End");

            return signInfo != null ? new SignatureResult(signature, signInfo) : new SignatureResult(EUError.NoPrivateKeysFound);
        }

        /// <summary>
        /// Only resets when the library is initialized and actually holds a key, so calling it at
        /// any time is harmless.
        /// </summary>
        public void ResetPrivateKey()
        {
            if (IEUSignCP.IsInitialized() && IEUSignCP.IsPrivateKeyReaded())
            {
                IEUSignCP.ResetPrivateKey();
            }
        }

        /// <summary>
        /// Loads a key if needed, starts the secure client and adds a gate that forwards a local
        /// port to gatewayAddress:gatewayPort. The chosen local port is returned so the caller can
        /// later pass it to SecureDisconnect.
        /// </summary>
        public ConnectionResult SecureConnect(KeyBase key, string password, string gateName, string gatewayAddress, int gatewayPort)
        {
            int port;
            try
            {
                initialize();
                setSettings();
                if (!IEUSignCP.IsPrivateKeyReaded())
                {
                    var resReadKey = readPrivateKey(key, password);
                    if (!resReadKey.Success)
                    {
                        return new ConnectionResult(resReadKey.Error);
                    }
                }

                IEUSignCP.SCClientStart();
                var rnd = new Random();
                // Random.Next excludes its upper bound, so the port falls between 1100 and 30999.
                port = rnd.Next(1100, 31000);
                IEUSignCP.SCClientAddGate(gateName, port, gatewayAddress, gatewayPort, "", "");
                IEUSignCP.SCClientIsRunning(out var isRunning);
                // A client that is not running after the gate is added is reported as
                // EUError.CantStartSecureClient.
                if (!isRunning)
                {
                    return new ConnectionResult(EUError.CantStartSecureClient);
                }

            }
            catch (Exception ex)
            {
                return new ConnectionResult(ex.Message);
            }

            return new ConnectionResult(port);
        }

        public bool IsSecureClientRunning()
        {
            if (!IEUSignCP.IsInitialized())
                return false;
            IEUSignCP.SCClientIsRunning(out var isRunning);
            return isRunning;
        }

        /// <summary>
        /// Removes the gate for the port returned by SecureConnect and then stops the client.
        /// Errors are written to the console instead of being thrown.
        /// </summary>
        public void SecureDisconnect(int port)
        {
            if (!IsSecureClientRunning())
                return;
            try
            {
                IEUSignCP.SCClientRemoveGate(port);
                IEUSignCP.SCClientStop();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Walks media types from index 0 and, for each type, its devices from index 0, stopping
        /// each loop at the first non-success code. Example output: "0. typeA:\n    0. dev1\n".
        /// </summary>
        public string GetKeyMedias()
        {
            initialize();
            var result = "Носії ключів: \n";

            var mtI = 0;
            while (IEUSignCP.EnumKeyMediaTypes(mtI, out var mt) == IEUSignCP.EU_ERROR_NONE)
            {
                result += $"{mtI}. {mt}:\n";
                var mdI = 0;
                while (IEUSignCP.EnumKeyMediaDevices(mtI, mdI, out var md) == IEUSignCP.EU_ERROR_NONE)
                {
                    result += $"    {mdI}. {md}\n";
                    mdI++;
                }
                mtI++;
            }

            return result;
        }

        /// <summary>
        /// Only media type index 1 is enumerated. Devices are counted from 0 until a non-success
        /// code or an exception. Each TypeIndex and DeviceIndex pair is what readPrivateKey later
        /// passes to EU_KEY_MEDIA.
        /// </summary>
        public System.Collections.Generic.List<HardwareKey> GetHardwareKeys()
        {
            initialize();
            var result = new List<HardwareKey>();

            int mtI = 1;
            int mt;
            string typeName;
            string deviceName = string.Empty;
            int mdI = 0;
            if ((mt = IEUSignCP.EnumKeyMediaTypes(mtI, out typeName)) == IEUSignCP.EU_ERROR_NONE)
            {
                while (true)
                {                    
                    try
                    {
                        mt = IEUSignCP.EnumKeyMediaDevices(mtI, mdI, out deviceName);
                    }
                    catch (Exception ex)
                    {
                        var error = $"({DateTime.Now:dd.MM.yyyy HH:mm:ss:fff}) EDS Hardware key read: {ex.Message} - {ex.StackTrace}";
                        CrossSimpleLogger.Current.Info(error);
                        break;
                    }
                    if (mt == IEUSignCP.EU_ERROR_NONE)
                    {
                        result.Add(new HardwareKey {TypeIndex = mtI, Name=deviceName, DeviceIndex =mdI});                        
                        mdI++;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return result;
        }
        #region USB
        /// <summary>
        /// Registers a new receiver on each call, then looks for a device matching the vendor and
        /// product constants. The first match without permission triggers the system permission
        /// request, whose result arrives at the receiver as a broadcast.
        /// </summary>
        public void InitUsb()
        {
            Intent intent = new Intent(ACTION_USB_PERMISSION);
            var context = Android.App.Application.Context;
            var mPermissionIntent = PendingIntent.GetBroadcast(context, 0, intent, 0);
            var filter = new IntentFilter(ACTION_USB_PERMISSION);
            var receiver = new UsbReceiver();
            receiver.UsbDeviceSet += (sender, args) => { HardwareKeyPlugged?.Invoke(this, new EventArgs()); };
            context.RegisterReceiver(receiver, filter);
            UsbManager manager = (UsbManager)context.GetSystemService(Context.UsbService);
            var collection = manager.DeviceList.Values;
            if (collection.Count != 0)
            {
                UsbDevice[] devices = new UsbDevice[collection.Count];
                devices = collection.ToArray();
                for (int i = 0; i < devices.Length; i++)
                {
                    if (devices[i].VendorId == JSC_IIT_USB_VENDOR_ID && devices[i].ProductId == JSC_IIT_USB_PRODUCT_ID)
                    {
                        if (!manager.HasPermission(devices[i]))
                        {
                            manager.RequestPermission(devices[i], mPermissionIntent);
                            return;
                        } 
                        // The device already has permission, so the loop stops. This method does
                        // not pass the device to the library; only the receiver does, after a
                        // grant.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The PendingIntent and the IntentFilter must use this same action, or the receiver never
        /// sees the permission result.
        /// </summary>
        private static string ACTION_USB_PERMISSION = "com.android.example.USB_PERMISSION";
        private static int JSC_IIT_USB_VENDOR_ID = 1003;
        private static int JSC_IIT_USB_PRODUCT_ID = 37633;
        /// <summary>
        /// Handles the permission broadcast. On a grant it opens the device, gives its file
        /// descriptor and raw descriptors to the library, and raises UsbDeviceSet.
        /// </summary>
        public class UsbReceiver : BroadcastReceiver
        {
            private readonly object syncLock = new object();
            public event EventHandler<EventArgs> UsbDeviceSet;

            public override void OnReceive(Context context, Intent intent)
            {
                var action = intent.Action;
                if (ACTION_USB_PERMISSION == action)
                {
                    // Serializes broadcasts so that two permission results do not hand devices to
                    // the library at the same time.
                    lock (syncLock)
                    {
                        UsbDevice device = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);
                        if (device == null)
                        {
                            return;
                        }
                        // A missing extra counts as denied; nothing is opened in that case.
                        if (!intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false))
                        {
                            return;
                        }  
                        UsbManager manager = (UsbManager)context.GetSystemService(Context.UsbService);
                        UsbDeviceConnection connection = manager.OpenDevice(device);
                        // OpenDevice can return null; the library and listeners are then left
                        // unchanged.
                        if (connection == null)
                        {
                            return;                            
                        }
                        int iFd = connection.FileDescriptor;
                        byte[] rawDescriptors = connection.GetRawDescriptors();
                        IEUSignCP.SetUSBDevice(iFd, rawDescriptors);
                        UsbDeviceSet?.Invoke(this, new EventArgs());                       
                    }
                }
            }
        }
        #endregion
    }
}
