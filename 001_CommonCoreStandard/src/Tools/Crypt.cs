/*
 * Encrypts and decrypts strings with a password using AES in CBC mode with PKCS7 padding through
 * BouncyCastle. The 32-byte key comes from PBKDF2 over the password and the fixed _salt, so one
 * password always gives one key. Encrypt prefixes the ciphertext with a fresh 16-byte IV and
 * Base64-encodes the result; Decrypt expects that layout and splits the first 16 bytes off as the
 * IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace Common.CoreStandard.Tools
{
    public static class Crypt
    {
        /// <summary>
        /// Соленое слово
        /// </summary>
        private static string _salt = "SALT_PLACEHOLDER";

        /// <summary>
        /// Вычисляет ключ из пароля
        /// </summary>
        /// <param name="password">Пароль</param>
        /// <param name="keyLengthInBytes">Размер ключа</param>
        /// <param name="iterations">Количество итераций</param>
        private static byte[] createDerivedKey(string password, int keyLengthInBytes = 32, int iterations = 1000)
        {
            // The salt is the UTF-16 bytes of _salt; changing it or the iteration count changes
            // every key, so data encrypted with the old values would no longer decrypt.
            Rfc2898DeriveBytes derivedKey = new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(_salt), iterations);
            return derivedKey.GetBytes(keyLengthInBytes);
        }

        /// <summary>
        /// Зашифровать данные
        /// </summary>
        public static string Encrypt(string data, string password)
        {
            using (AesManaged am = new AesManaged())
            {
                am.Mode = CipherMode.CBC;
                am.Padding = PaddingMode.PKCS7;
                am.KeySize = 128;
                am.BlockSize = 128;

                // AesManaged only supplies a fresh random 16-byte IV here; the cipher below is
                // BouncyCastle with the 32-byte derived key, so the KeySize set above does not
                // decide the key length.
                byte[] IV = am.IV;

                byte[] dataToEncrypt = Encoding.UTF8.GetBytes(data);

                AesEngine engine = new AesEngine();
                CbcBlockCipher blockCipher = new CbcBlockCipher(engine);
                PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(blockCipher);
                KeyParameter keyParameter = new KeyParameter(createDerivedKey(password, 32, 1000));
                ParametersWithIV keyParamWithIV = new ParametersWithIV(keyParameter, IV, 0, 16);

                cipher.Init(true, keyParamWithIV);

                // PKCS7 always adds padding and GetOutputSize rounds up to whole blocks: 5 UTF-8
                // bytes give 16 bytes of ciphertext and 16 bytes give 32, so the array is filled
                // exactly.
                byte[] comparisonBytes = new byte[cipher.GetOutputSize(dataToEncrypt.Length)];
                int length = cipher.ProcessBytes(dataToEncrypt, comparisonBytes, 0);
                cipher.DoFinal(comparisonBytes, length);

                // With 16 bytes of ciphertext the packed 32 bytes (IV first) become a 44-character
                // Base64 string.
                byte[] packed = new byte[IV.Length + comparisonBytes.Length];
                Array.Copy(IV, packed, IV.Length);
                Array.Copy(comparisonBytes, 0, packed, IV.Length, comparisonBytes.Length);

                return Convert.ToBase64String(packed);
            }
        }

        /// <summary>
        /// Расшифровать данные
        /// </summary>
        public static string Decrypt(string data, string password)
        {
            using (AesManaged am = new AesManaged())
            {
                am.Mode = CipherMode.CBC;
                am.Padding = PaddingMode.PKCS7;
                am.KeySize = 128;
                am.BlockSize = 128;

                byte[] packed = Convert.FromBase64String(data);

                // Invalid Base64 throws FormatException, and fewer than 16 decoded bytes make
                // Array.Copy throw.
                byte[] IV = new byte[16];
                Array.Copy(packed, IV, IV.Length);

                byte[] dataToDecrypt = new byte[packed.Length - IV.Length];
                Array.Copy(packed, IV.Length, dataToDecrypt, 0, dataToDecrypt.Length);

                AesEngine engine = new AesEngine();
                CbcBlockCipher blockCipher = new CbcBlockCipher(engine);
                PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(blockCipher);
                KeyParameter keyParameter = new KeyParameter(createDerivedKey(password, 32, 1000));
                ParametersWithIV keyParamWithIV = new ParametersWithIV(keyParameter, IV, 0, 16);

                cipher.Init(false, keyParamWithIV);

                byte[] decrypted = new byte[cipher.GetOutputSize(dataToDecrypt.Length)];

                int length = cipher.ProcessBytes(dataToDecrypt, decrypted, 0);
                // Only the length counted by ProcessBytes plus DoFinal is decoded, which drops the
                // padding from the larger buffer. A wrong password or altered data can make
                // DoFinal throw on bad padding.
                length += cipher.DoFinal(decrypted, length);

                return Encoding.UTF8.GetString(decrypted, 0, length);
            }
        }
    }
}
