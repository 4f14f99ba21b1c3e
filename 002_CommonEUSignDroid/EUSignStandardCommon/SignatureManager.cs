using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EUSignStandardCommon.Helpers;
using EUSignStandardCommon.Interfaces;
using EUSignStandardCommon.Model;
using EUSignStandardCommon.Properties;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace EUSignStandardCommon
{
    /// <summary>
    /// The app's entry to the signing library. It forwards to the platform's ISignatureRepository,
    /// ISignatureHelper and EUStorageBase (DependencyService), takes the key from EUSettings
    /// (the hardware key, or the stored key file of the given or chosen name) and asks the user
    /// for the key's password. Library calls run one at a time, off the UI thread.
    /// </summary>
    public static class SignatureManager
    {
        private const string CAS_FILE_NAME = "CAs.json";

        private static readonly object _sync = new object();
        private static readonly object _repositoryLock = new object();

        private static ISignatureRepository _repository;

        /// <summary>
        /// The key read last and its password, kept for this session after a successful read so
        /// that signing does not ask again.
        /// </summary>
        private static KeyBase _passwordKey;
        private static string _password;

        /// <summary>
        /// The user and server of the last call that named them. SecurityConnect, which is not
        /// given them, looks the key up for these.
        /// </summary>
        private static string _storageUserId;
        private static string _serverId;

        /// <summary>
        /// Raised when a hardware key was plugged in and handed to the library.
        /// </summary>
        public static event EventHandler HardwareKeysChanged;

        private static ISignatureRepository Repository
        {
            get
            {
                lock (_repositoryLock)
                {
                    if (_repository == null)
                    {
                        var repository = DependencyService.Get<ISignatureRepository>()
                            ?? throw new InvalidOperationException("No ISignatureRepository is registered with the DependencyService.");
                        repository.HardwareKeyPlugged += (sender, args) => HardwareKeysChanged?.Invoke(sender, args);
                        _repository = repository;
                    }
                    return _repository;
                }
            }
        }

        private static EUStorageBase Storage => DependencyService.Get<EUStorageBase>()
            ?? throw new InvalidOperationException("No EUStorageBase is registered with the DependencyService.");

        /// <summary>
        /// Initializes the library and applies the settings. A failure is only logged; every
        /// later library call initializes again.
        /// </summary>
        public static Task Initialize()
        {
            return Task.Run(() =>
            {
                lock (_sync)
                {
                    try
                    {
                        Repository.Initialize();
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine($"EUSign Initialize: {ex}");
                    }
                }
            });
        }

        /// <summary>
        /// Asks for access to an attached hardware key; HardwareKeysChanged follows once it was
        /// granted. Runs on the UI thread.
        /// </summary>
        public static void InitUsb()
        {
            Repository.InitUsb();
        }

        /// <summary>
        /// The folder where the user's key files are kept.
        /// </summary>
        public static string GetStorageDirectory()
        {
            var helper = DependencyService.Get<ISignatureHelper>()
                ?? throw new InvalidOperationException("No ISignatureHelper is registered with the DependencyService.");
            return helper.GetSignatureHomeDirectory();
        }

        public static Task<List<HardwareKey>> GetHardwareKeys()
        {
            return Task.Run(() =>
            {
                lock (_sync)
                {
                    return Repository.GetHardwareKeys();
                }
            });
        }

        /// <summary>
        /// Reads the CA list file. With useAllowedCAsFile it is the server's list, downloaded
        /// before into folderPath; otherwise the library's own list in its storage directory.
        /// The file is fileCas, or CAs.json when none is given. No file gives an empty list.
        /// </summary>
        public static List<KCC> GetKCCs(bool useAllowedCAsFile, string fileCas, string folderPath)
        {
            var folder = useAllowedCAsFile ? folderPath : GetStorageDirectory();
            var path = Path.Combine(folder, string.IsNullOrEmpty(fileCas) ? CAS_FILE_NAME : Path.GetFileName(fileCas));
            if (!File.Exists(path))
            {
                return new List<KCC>();
            }
            return JsonConvert.DeserializeObject<List<KCC>>(File.ReadAllText(path)) ?? new List<KCC>();
        }

        /// <summary>
        /// Reads the key into the library: the hardware key when EUSettings.UseHardwareKey is
        /// set, otherwise the stored key file named keyName. The user is asked for the password
        /// unless this key was read before in this session.
        /// </summary>
        public static async Task<EUResultBase> ReadPrivateKey(string keyName, string storageUserId, string serverId, IProgressDialog loading)
        {
            rememberStorage(storageUserId, serverId);
            var key = findKey(keyName, storageUserId, serverId);
            if (key == null)
            {
                return new EUResultBase(EUError.NoPrivateKeysFound);
            }
            var password = await getPassword(key, loading);
            if (password == null)
            {
                return new EUResultBase(EUError.PrivateKeyNotLoaded);
            }
            return await readPrivateKey(key, password);
        }

        public static void ResetPrivateKey()
        {
            lock (_sync)
            {
                Repository.ResetPrivateKey();
            }
            _passwordKey = null;
            _password = null;
        }

        /// <summary>
        /// Signs data with the key loaded in the library. When none is loaded, the key chosen in
        /// EUSettings is read first.
        /// </summary>
        public static async Task<SignatureResult> Sign(byte[] data, IProgressDialog loading, string storageUserId, string serverId)
        {
            rememberStorage(storageUserId, serverId);
            KeyBase key = null;
            string password = null;
            if (!await isPrivateKeyReaded())
            {
                key = findKey(null, storageUserId, serverId);
                if (key == null)
                {
                    return new SignatureResult(EUError.NoPrivateKeysFound);
                }
                password = await getPassword(key, loading);
                if (password == null)
                {
                    return new SignatureResult(EUError.PrivateKeyNotLoaded);
                }
            }
            var result = await Task.Run(() =>
            {
                lock (_sync)
                {
                    return Repository.Sign(data, key, password);
                }
            });
            afterRead(key, password, result.Success);
            return result;
        }

        /// <summary>
        /// Verifies a base64 signature of data. Needs no private key.
        /// </summary>
        public static Task<SignatureResult> Verify(string sign, byte[] data)
        {
            return Task.Run(() =>
            {
                lock (_sync)
                {
                    return Repository.Verify(sign, data);
                }
            });
        }

        /// <summary>
        /// Opens a gate to the gateway through the library's secure client. The certification
        /// centre becomes the library's one. When no key is loaded, keyName (or the chosen key)
        /// of the last user and server is read first.
        /// </summary>
        public static async Task<ConnectionResult> SecurityConnect(string keyName, KCC certificationCenter, string gateName, string gatewayAddress, int gatewayPort)
        {
            if (certificationCenter != null)
            {
                EUSettings.CertificationCenter = certificationCenter;
            }
            KeyBase key = null;
            string password = null;
            if (!await isPrivateKeyReaded())
            {
                key = findKey(keyName, _storageUserId, _serverId);
                if (key == null)
                {
                    return new ConnectionResult(EUError.NoPrivateKeysFound);
                }
                password = await getPassword(key, null);
                if (password == null)
                {
                    return new ConnectionResult(EUError.PrivateKeyNotLoaded);
                }
            }
            var result = await Task.Run(() =>
            {
                lock (_sync)
                {
                    return Repository.SecureConnect(key, password, gateName, gatewayAddress, gatewayPort);
                }
            });
            afterRead(key, password, result.Success);
            return result;
        }

        /// <summary>
        /// Closes the gate on the local port and stops the secure client, if it runs.
        /// </summary>
        public static void SecurityDisconnect(int localPort)
        {
            lock (_sync)
            {
                Repository.SecureDisconnect(localPort);
            }
        }

        /// <summary>
        /// The names of the key files stored for the user and server.
        /// </summary>
        public static List<string> GetPrivateKeysNames(string storageUserId, string serverId)
        {
            rememberStorage(storageUserId, serverId);
            return findKeys(storageUserId, serverId).Select(k => k.Name).ToList();
        }

        /// <summary>
        /// Stores a key file for the user and server; a key of the same name is replaced. With
        /// checkKey the key is first read by the library (the user is asked for the password when
        /// none is given) and stored only if that succeeds. Failures are shown to the user.
        /// </summary>
        public static async Task<bool> SavePrivateKey(string name, byte[] data, string password, string storageUserId, string serverId, bool checkKey)
        {
            rememberStorage(storageUserId, serverId);
            var key = new PrivateKey
            {
                Name = name,
                KeyData = data,
                Login = storageUserId,
                ServerUrl = serverId
            };
            if (checkKey)
            {
                if (password == null)
                {
                    password = await askPassword(key, null);
                    if (password == null)
                    {
                        return false;
                    }
                }
                var result = await readPrivateKey(key, password);
                if (!result.Success)
                {
                    UserDialogs.Instance.Alert(result.Error);
                    return false;
                }
            }
            try
            {
                Storage.Save(key);
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert(ex.Message);
                return false;
            }
            return true;
        }

        #region PrivateMethods

        private static void rememberStorage(string storageUserId, string serverId)
        {
            _storageUserId = storageUserId;
            _serverId = serverId;
        }

        private static Task<bool> isPrivateKeyReaded()
        {
            return Task.Run(() =>
            {
                lock (_sync)
                {
                    return Repository.IsPrivateKeyReaded();
                }
            });
        }

        private static async Task<EUResultBase> readPrivateKey(KeyBase key, string password)
        {
            var result = await Task.Run(() =>
            {
                lock (_sync)
                {
                    try
                    {
                        return Repository.ReadPrivateKey(key, password);
                    }
                    catch (Exception ex)
                    {
                        return new EUResultBase(ex.Message);
                    }
                }
            });
            afterRead(key, password, result.Success);
            return result;
        }

        /// <summary>
        /// Keeps the password of a key that was read; forgets a kept one that failed. key is
        /// null when the library already had a key loaded.
        /// </summary>
        private static void afterRead(KeyBase key, string password, bool success)
        {
            if (key == null)
            {
                return;
            }
            if (success)
            {
                _passwordKey = key;
                _password = password;
            }
            else if (isPasswordKept(key))
            {
                _passwordKey = null;
                _password = null;
            }
        }

        private static bool isPasswordKept(KeyBase key)
        {
            return _passwordKey != null
                && _passwordKey.GetType() == key.GetType()
                && string.Equals(_passwordKey.Name, key.Name, StringComparison.OrdinalIgnoreCase);
        }

        private static Task<string> getPassword(KeyBase key, IProgressDialog loading)
        {
            return isPasswordKept(key) ? Task.FromResult(_password) : askPassword(key, loading);
        }

        /// <summary>
        /// Null when the user cancelled. The caller's progress dialog is hidden first, so that it
        /// does not cover the prompt.
        /// </summary>
        private static async Task<string> askPassword(KeyBase key, IProgressDialog loading)
        {
            loading?.Hide();
            var result = await UserDialogs.Instance.PromptAsync(Resources.EnterPrivateKeyPassword, key.Name, placeholder: Resources.Password, inputType: InputType.Password);
            return result.Ok ? result.Text ?? string.Empty : null;
        }

        /// <summary>
        /// The hardware key when EUSettings.UseHardwareKey is set; otherwise the stored key file
        /// named keyName, or EUSettings.PrivateKeyName when no name is given.
        /// </summary>
        private static KeyBase findKey(string keyName, string storageUserId, string serverId)
        {
            if (EUSettings.UseHardwareKey)
            {
                return EUSettings.HardwareKey;
            }
            var name = string.IsNullOrEmpty(keyName) ? EUSettings.PrivateKeyName : keyName;
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return findKeys(storageUserId, serverId).FirstOrDefault(k => string.Equals(k.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Keys are stored per user, so no user means no keys.
        /// </summary>
        private static IEnumerable<PrivateKey> findKeys(string storageUserId, string serverId)
        {
            if (storageUserId == null)
            {
                return Enumerable.Empty<PrivateKey>();
            }
            return Storage.FindKeys(storageUserId, serverId);
        }

        #endregion
    }
}
