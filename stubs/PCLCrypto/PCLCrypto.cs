// Stand-in for the PCLCrypto package: random bytes, PBKDF2 key derivation (HMAC-SHA1, as
// Rfc2898DeriveBytes) and AES-CBC with PKCS#7 padding, done by System.Security.Cryptography.
using System.Security.Cryptography;

namespace PCLCrypto
{
    public enum SymmetricAlgorithm
    {
        AesCbcPkcs7
    }

    public static class WinRTCrypto
    {
        public static class CryptographicBuffer
        {
            public static byte[] GenerateRandom(int length) => RandomNumberGenerator.GetBytes(length);
        }

        public static class SymmetricKeyAlgorithmProvider
        {
            public static SymmetricAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm) => new SymmetricAlgorithmProvider();
        }

        /// <summary>
        /// Without an initialization vector, CBC starts from an all-zero one.
        /// </summary>
        public static class CryptographicEngine
        {
            public static byte[] Encrypt(CryptographicKey key, byte[] data)
            {
                using (var aes = key.CreateAes())
                {
                    return aes.EncryptCbc(data, new byte[aes.BlockSize / 8], PaddingMode.PKCS7);
                }
            }

            public static byte[] Decrypt(CryptographicKey key, byte[] data)
            {
                using (var aes = key.CreateAes())
                {
                    return aes.DecryptCbc(data, new byte[aes.BlockSize / 8], PaddingMode.PKCS7);
                }
            }
        }
    }

    public static class NetFxCrypto
    {
        public static class DeriveBytes
        {
            public static byte[] GetBytes(string password, byte[] salt, int iterations, int countBytes) =>
                Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA1, countBytes);
        }
    }

    /// <summary>
    /// AES with PKCS#7 padding in CBC mode (the one algorithm the app opens).
    /// </summary>
    public class SymmetricAlgorithmProvider
    {
        public CryptographicKey CreateSymmetricKey(byte[] keyMaterial) => new CryptographicKey(keyMaterial);
    }

    public class CryptographicKey
    {
        private readonly byte[] _key;

        internal CryptographicKey(byte[] key)
        {
            _key = key;
        }

        internal Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Key = _key;
            return aes;
        }
    }
}
