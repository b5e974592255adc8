using System.Collections.Generic;
using System.Linq;

namespace BatMobile.SDK.Utils
{
    public static class UrlBuilder
    {
        private const char DefaultSeparatingChar = '/';

        #region PRIVATE METHODS

        private static string Combine(string url1, string url2)
        {
            // A blank segment is dropped, and the other segment is returned untrimmed.
            if (string.IsNullOrWhiteSpace(url1))
            {
                return url2;
            }

            if (string.IsNullOrWhiteSpace(url2))
            {
                return url1;
            }

            url1 = url1.TrimStart(DefaultSeparatingChar).TrimEnd(DefaultSeparatingChar);
            url2 = url2.TrimStart(DefaultSeparatingChar).TrimEnd(DefaultSeparatingChar);

            return $"{url1}{DefaultSeparatingChar}{url2}";
        }

        #endregion

        #region PUBLIC METHODS

        public static string Combine( params string[] urls)
        {
            if (urls.Length >= 1)
            {
                // Recurses on the tail. For "a", "b/", "/c" the empty innermost call returns "",
                // then "/c" passes through untouched, "b/c" is joined, and the result is "a/b/c".
                return Combine(urls[0], Combine(urls.Skip(1).ToArray()));
            }

            return string.Empty;
        }

        public static string BuildUrlWithParameters(string urlBase, params KeyValuePair<string, string>[] parameters)
        {
            var url = urlBase;

            if (parameters.Any())
            {
                url += "?";
                for (int i = 0; i < parameters.Length; i++)
                {
                    var parameter = parameters[i];
                    // Keys and values are concatenated as given, so ("a","1") and ("b","2") give
                    // base?a=1&b=2, and with no parameters the base is returned unchanged.
                    url += (i != 0 ? "&" : string.Empty) + parameter.Key + "=" + parameter.Value;
                }
            }

            return url;
        }

        #endregion
    }
}
