/*
 * Joins URL segments into one path, with a single slash between each pair.
 */
using System.Linq;

namespace SolbeRia.PCL.SDK.Utils
{
    public static class UrlBuilder
    {
        private const char DefaultSeparatingChar = '/';

        /// <summary>
        /// A whitespace-only side is dropped and the other side is returned untouched; otherwise
        /// slashes are trimmed from both ends of each side.
        /// </summary>
        private static string Combine(string url1, string url2)
        {
            // Starting is empty
            if (string.IsNullOrWhiteSpace(url1)) return url2;

            // Target is empty
            if (string.IsNullOrWhiteSpace(url2)) return url1;

            // Trim left and right
            url1 = url1.TrimStart(DefaultSeparatingChar).TrimEnd(DefaultSeparatingChar);
            url2 = url2.TrimStart(DefaultSeparatingChar).TrimEnd(DefaultSeparatingChar);

            return $"{ url1 }{DefaultSeparatingChar}{url2}";
        }

        public static string Combine(params string[] urls)
        {
            // Recurses from the right, and an empty array gives an empty string. Example:
            // ("/api/", "v1/", "token") gives "v1/token", then "api/v1/token".
            return urls.Length >= 1 ? Combine(urls[0], Combine(urls.Skip(1).ToArray())) : string.Empty;
        }
    }
}
