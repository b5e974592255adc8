/*
 * Holds a string encrypted with AES under a per-instance random GUID password and a 32-byte salt.
 * Both are serialized with the ciphertext under short JSON names, so Decrypt still works after a
 * JSON round trip. Once the instance is made read-only, Encrypt leaves the stored ciphertext
 * unchanged.
 */
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;
using System;

namespace BatMobile.SDK.Utils.Security
{
    [Serializable]
    public class EncryptedString
    {
        [JsonProperty(PropertyName = "id1")]
        private string Password { get; set; }

        [JsonProperty(PropertyName = "id2")]
        [JsonConverter(typeof(ByteArrayConverter))]
        private byte[] Salt { get; set; }

        [JsonProperty(PropertyName = "id3")]
        [JsonConverter(typeof(ByteArrayConverter))]
        private byte[] Encrypted { get; set; }

        [JsonProperty(PropertyName = "isreadonly")]
        private bool IsReadOnly { get; set; }

        public EncryptedString()
        {
            IsReadOnly = false;
            Password = Guid.NewGuid().ToString();
            // Each new instance gets its own password and salt, so equal text in two instances is
            // encrypted under different keys.
            Salt = CryptoHelper.CreateSalt(32);
        }

        public static EncryptedString GetReadOnlyEncryptedString(string data)
        {
            var encryptedString = new EncryptedString();
            encryptedString.Encrypt(data);
            encryptedString.MakeReadOnly();
            return encryptedString;
        }

        public void Encrypt(string data)
        {
            if(data == null)
            {
                throw new ArgumentNullException("data is null");
            }

            // A read-only instance ignores Encrypt without error, but null data still throws
            // first.
            if (!IsReadOnly)
            {
                Encrypted = CryptoHelper.EncryptAes(data, Password, Salt);
            }
        }

        public void MakeReadOnly()
        {
            IsReadOnly = true;
        }

        public string Decrypt()
        {
            // Returns null until something has been encrypted.
            return Encrypted != null ? CryptoHelper.DecryptAes(Encrypted, Password, Salt) : null;
        }
    }
}
