/*
 * Wraps PCLCrypto for random salts, password-based key derivation, and AES-CBC with PKCS7 padding
 * over UTF-8 text, plus a SHA-256 hex digest. EncryptAes and DecryptAes both derive their key with
 * CreateDerivedKey's defaults, so decryption succeeds only with the same password and salt used to
 * encrypt.
 */
using PCLCrypto;
using System;
using System.Security.Cryptography;
using System.Text;
using Encoding = System.Text.Encoding;

namespace BatMobile.SDK.Utils.Security
{
    public static class CryptoHelper
    {
        public static byte[] CreateSalt(int lengthInBytes)
        {
            return WinRTCrypto.CryptographicBuffer.GenerateRandom(lengthInBytes);
        }

        public static byte[] CreateDerivedKey(string password, byte[] salt, int keyLengthInBytes = 32, int iterations = 1000)
        {
            // Derives keyLengthInBytes bytes from the password and salt over the given iteration
            // count, and the default of 32 bytes serves as an AES-256 key.
            var bytes = NetFxCrypto.DeriveBytes.GetBytes(password, salt, iterations, keyLengthInBytes);
            
            return bytes;
        }

        public static byte[] EncryptAes(string data, string password, byte[] salt)
        {
            var derivedPassword = CreateDerivedKey(password, salt);
            var aes = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(PCLCrypto.SymmetricAlgorithm.AesCbcPkcs7);
            var key = aes.CreateSymmetricKey(derivedPassword);

            // Only the ciphertext is returned, so the caller must keep the salt and password for
            // DecryptAes.
            return WinRTCrypto.CryptographicEngine.Encrypt(key, Encoding.UTF8.GetBytes(data));
        }

        public static string DecryptAes(byte[] data, string password, byte[] salt)
        {
            var derivedPassword = CreateDerivedKey(password, salt);
            var aes = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(PCLCrypto.SymmetricAlgorithm.AesCbcPkcs7);
            var key = aes.CreateSymmetricKey(derivedPassword);
             
            // The decrypted bytes are read as UTF-8, matching the encoding used in EncryptAes.
            return Encoding.UTF8.GetString(WinRTCrypto.CryptographicEngine.Decrypt(key, data));
        }

        public static string GetSHA256EncryptedString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            using(var sha256 = new SHA256Managed())
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                var hash = sha256.ComputeHash(bytes);

                // Returns the digest as 64 upper-case hex characters without dashes, and null or
                // empty input returns an empty string instead of a hash.
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }
    }
}
