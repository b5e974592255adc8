/*
 * Shortens a Guid's 16 bytes to 22 URL-friendly base64 characters and turns them back into the
 * Guid.
 */
namespace BatMobile.SDK.Utils
{
    using System;

    public static class GuidHelper
    {
        public static string Encode(string guidText)
        {
            var guid = new Guid(guidText);
            return Encode(guid);
        }

        public static string Encode(Guid guid)
        {
            var encoded = Convert.ToBase64String(guid.ToByteArray());
            encoded = encoded.Replace("/", "_");
            encoded = encoded.Replace("+", "-");
            // Base64 of 16 bytes is 24 characters ending in "==". Cutting to 22 drops that
            // padding, and Decode adds it back.
            return encoded.Substring(0, 22);
        }

        public static Guid Decode(string encoded)
        {
            encoded = encoded.Replace("_", "/");
            encoded = encoded.Replace("-", "+");
            var buffer = Convert.FromBase64String(encoded + "==");
            return new Guid(buffer);
        }
    }
}
