// Stand-in for the Java.Security, Java.Util and Javax.Crypto parts of Mono.Android (Xamarin.Android, not
// available here): a KeyStore of secret entries. Store writes them to the caller's stream as JSON
// (alias -> algorithm, format, base64 bytes) with an HMAC-SHA256 keyed by the store password; Load checks that
// MAC, so a wrong password fails as Java's keystore does. Load(null, password) starts an empty store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Javax.Crypto;
using Newtonsoft.Json;

namespace Java.Util
{
    public interface IEnumeration
    {
        bool HasMoreElements { get; }

        Java.Lang.Object NextElement();
    }
}

namespace Javax.Crypto
{
    public interface ISecretKey
    {
        byte[] GetEncoded();

        string Algorithm { get; }

        string Format { get; }
    }
}

namespace Java.Security
{
    public class KeyStore : Java.Lang.Object
    {
        private Dictionary<string, StoredKey> _entries;

        /// <summary>
        /// A fixed name, unlike Java, where the default type comes from the keystore.type security
        /// property.
        /// </summary>
        public static string DefaultType => "JSON";

        public static KeyStore GetInstance(string type)
        {
            // The type is ignored and every call gives a new store of this JSON kind, unlike Java,
            // which throws KeyStoreException for a type that no provider offers.
            return new KeyStore();
        }

        public void Load(Stream stream, char[] password)
        {
            if (stream == null)
            {
                _entries = new Dictionary<string, StoredKey>();
                return;
            }

            var file = JsonConvert.DeserializeObject<StoreFile>(new StreamReader(stream, Encoding.UTF8).ReadToEnd());
            if (file?.Entries == null || !Convert.FromBase64String(file.Mac ?? "").SequenceEqual(Mac(file.Entries, password)))
            {
                throw new Java.IO.IOException("Keystore was tampered with, or password was incorrect");
            }
            _entries = JsonConvert.DeserializeObject<Dictionary<string, StoredKey>>(file.Entries);
        }

        public void Store(Stream stream, char[] password)
        {
            var entries = JsonConvert.SerializeObject(Entries);
            var file = new StoreFile { Entries = entries, Mac = Convert.ToBase64String(Mac(entries, password)) };
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(file));
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        public Java.Util.IEnumeration Aliases()
        {
            return new AliasEnumeration(Entries.Keys.ToList());
        }

        public IEntry GetEntry(string alias, IProtectionParameter protParam)
        {
            return Entries.TryGetValue(alias, out var key) ? new SecretKeyEntry(key) : null;
        }

        public void SetEntry(string alias, IEntry entry, IProtectionParameter protParam)
        {
            // Only a SecretKeyEntry is accepted and any other entry fails this cast, unlike Java,
            // whose KeyStore also stores private key and trusted certificate entries.
            var secretKey = ((SecretKeyEntry)entry).SecretKey;
            Entries[alias] = new StoredKey
            {
                Algorithm = secretKey.Algorithm,
                Format = secretKey.Format,
                Encoded = secretKey.GetEncoded()
            };
        }

        public void DeleteEntry(string alias)
        {
            Entries.Remove(alias);
        }

        /// <summary>
        /// Before Load this throws a plain Throwable that carries the exception's name in its text,
        /// unlike Java, which throws KeyStoreException.
        /// </summary>
        private Dictionary<string, StoredKey> Entries =>
            _entries ?? throw new Java.Lang.Throwable("KeyStoreException: Uninitialized keystore");

        private static byte[] Mac(string entries, char[] password)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(password ?? new char[0])))
            {
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(entries));
            }
        }

        public interface IEntry
        {
        }

        public interface IProtectionParameter
        {
        }

        public class PasswordProtection : Java.Lang.Object, IProtectionParameter
        {
            // The entries are protected by the store's password (Store/Load), not by one of their own.
            public PasswordProtection(char[] password)
            {
            }
        }

        public sealed class SecretKeyEntry : Java.Lang.Object, IEntry
        {
            public SecretKeyEntry(ISecretKey secretKey)
            {
                SecretKey = secretKey;
            }

            public ISecretKey SecretKey { get; }
        }

        private class StoreFile
        {
            public string Entries { get; set; }

            public string Mac { get; set; }
        }

        private class StoredKey : ISecretKey
        {
            public string Algorithm { get; set; }

            public string Format { get; set; }

            public byte[] Encoded { get; set; }

            public byte[] GetEncoded()
            {
                return Encoded;
            }
        }

        private class AliasEnumeration : Java.Lang.Object, Java.Util.IEnumeration
        {
            private readonly List<string> _aliases;
            private int _next;

            public AliasEnumeration(List<string> aliases)
            {
                _aliases = aliases;
            }

            public bool HasMoreElements => _next < _aliases.Count;

            public Java.Lang.Object NextElement()
            {
                return new Alias(_aliases[_next++]);
            }
        }

        private class Alias : Java.Lang.Object
        {
            private readonly string _value;

            public Alias(string value)
            {
                _value = value;
            }

            public override string ToString()
            {
                return _value;
            }
        }
    }
}
