/*
 * Keeps PrivateKey records in a Java KeyStore that is saved to one private app file. Each record
 * is stored as JSON bytes inside a secret-key entry, under the alias NAME-LOGIN-serverUrl. The
 * constructor loads the file, or starts an empty store if the file is missing. Save and Delete
 * change the in-memory store and then rewrite the whole file. FindKeys reads records back by
 * matching the end of each alias.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Android.Content;
using EUSignStandardCommon.Interfaces;
using EUSignStandardCommon.Model;
using Java.IO;
using Java.Security;
using Javax.Crypto;
using Newtonsoft.Json;


namespace Common.EUSignDroid.Providers
{
    internal class EUStorage : EUStorageBase
    {
        private readonly Context _context;

        private readonly KeyStore _ks;
        private readonly KeyStore.PasswordProtection _prot;


        /// <summary>
        /// Static, so every instance shares it; they all read and write the same file name.
        /// </summary>
        private static readonly object _fileLock = new object();
        private const string _fileName = "FenmeNix.EUKeys";
        private static readonly char[] _password = "KEYSTORE_PASSWORD_PLACEHOLDER"
            .ToCharArray();

        /// <summary>
        /// JNI method ID for KeyStore.load(InputStream, char[]). It is looked up once and reused by
        /// later instances.
        /// </summary>
        private static IntPtr LoadMethodId;


        public EUStorage()
        {
            _context = Android.App.Application.Context;
            _ks = KeyStore.GetInstance(KeyStore.DefaultType);
            _prot = new KeyStore.PasswordProtection(_password);

            try
            {
                lock (_fileLock)
                {
                    using (var inp = _context.OpenFileInput(_fileName))
                    {
                        _ks.Load(inp, _password);
                    }
                }
            }
            catch (Java.IO.FileNotFoundException)
            {
                // No file exists yet, so the store is started empty; calling Store later requires
                // a loaded store.
                loadEmptyKeyStore(_password);
            }
        }

        public override IEnumerable<PrivateKey> FindKeys(string login, string serverUrl)
        {
            var res = new List<PrivateKey>();
            // Example: login "ivan" and server "srv1" give the suffix "-IVAN-srv1". It matches the
            // alias "MYKEY-IVAN-srv1" written by Save, because Save upper-cases the login and
            // leaves the server URL as it is.
            var suffix = "-" + login.ToUpper() + "-" + serverUrl;
            var aliasEnumerator = _ks.Aliases();
            while (aliasEnumerator.HasMoreElements)
            {
                string alias = aliasEnumerator.NextElement().ToString();
                if (alias.EndsWith(suffix))
                {
                    var entry = _ks.GetEntry(alias, _prot) as KeyStore.SecretKeyEntry;
                    // Entries that are not secret-key entries are skipped.
                    if (entry != null)
                    {
                        var bytes = entry.SecretKey.GetEncoded();
                        var key = JsonConvert.DeserializeObject<PrivateKey>(Encoding.UTF8.GetString(bytes));
                        res.Add(key);
                    }
                }
            }

            // Results are sorted by Name, ignoring case.
            res.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            return res;
        }

        public override void Save(PrivateKey privateKey)
        {
            // Changes the caller's object in place, so the stored JSON also holds the upper-cased
            // name and login.
            privateKey.Name = privateKey.Name.ToUpper();
            privateKey.Login = privateKey.Login.ToUpper();

            var alias = makeAlias(privateKey.Name, privateKey.Login, privateKey.ServerUrl);
            var newEntry = new KeyStore.SecretKeyEntry(new SecretKey(privateKey));
            // SetEntry replaces any existing entry under the same name, login and URL.
            _ks.SetEntry(alias, newEntry, _prot);

            save();
        }

        public override void Delete(string name, string login, string serverUrl)
        {
            try
            {
                name = name.ToUpper();
                login = login.ToUpper();
                var alias = makeAlias(name, login, serverUrl);
                _ks.DeleteEntry(alias);
                save();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Truncates the file and writes the whole store. The shared lock keeps this from
        /// overlapping with a load in a constructor.
        /// </summary>
        private void save()
        {
            lock (_fileLock)
            {
                using (var ous = _context.OpenFileOutput(_fileName, FileCreationMode.Private))
                {
                    _ks.Store(ous, _password);
                }
            }
        }


        private static string makeAlias(string keyName, string login, string serviceId)
        {
            return keyName + "-" + login + "-" + serviceId;
        }

        /// <summary>
        /// Calls load with a null stream through JNI; a Java KeyStore given a null stream starts
        /// empty. Afterwards the native password array is copied back into the managed array and
        /// released.
        /// </summary>
        private void loadEmptyKeyStore(char[] password)
        {
            if (LoadMethodId == default(IntPtr))
            {
                LoadMethodId = Android.Runtime.JNIEnv.GetMethodID(
                    _ks.Class.Handle,
                    "load",
                    "(Ljava/io/InputStream;[C)V");
            }

            IntPtr native_stream = IntPtr.Zero;
            var native_password = Android.Runtime.JNIEnv.NewArray(password);

            Android.Runtime.JNIEnv.CallVoidMethod(_ks.Handle, LoadMethodId,
                new Android.Runtime.JValue[]
                {
                    new Android.Runtime.JValue(native_stream),
                    new Android.Runtime.JValue(native_password)
                });
            Android.Runtime.JNIEnv.DeleteLocalRef(native_stream);
            if (password != null)
            {
                Android.Runtime.JNIEnv.CopyArray(native_password, password);
                Android.Runtime.JNIEnv.DeleteLocalRef(native_password);
            }
        }

        /// <summary>
        /// Wraps the UTF-8 JSON of a PrivateKey so it can sit in a SecretKeyEntry. FindKeys
        /// reverses this with GetEncoded and deserialization.
        /// </summary>
        private class SecretKey : Java.Lang.Object, ISecretKey
        {
            private readonly byte[] _bytes;

            public SecretKey(PrivateKey key)
            {
                _bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(key));
            }

            public byte[] GetEncoded()
            {
                return _bytes;
            }

            public string Algorithm => "RAW";

            public string Format => "RAW";
        }
    }
}
