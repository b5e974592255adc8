/*
 * Parses a platform culture string into dash form, then splits it into language and locale codes.
 * Null or empty input sets all three values to empty strings.
 */
using System;

namespace BatMobile.SDK.Utils
{
    public class PlatformCulture
    {
        public string PlatformString { get; private set; }
        public string LanguageCode { get; private set; }
        public string LocaleCode { get; private set; }

        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrEmpty(platformCultureString))
            {
                LanguageCode = "";
                PlatformString = "";
                LocaleCode = "";
                return;
            }

            PlatformString = platformCultureString.Replace("_", "-"); // .NET expects dash, not underscore
            var dashIndex = PlatformString.IndexOf("-", StringComparison.Ordinal);
            // With no dash, or a dash at index 0, the whole string is the language. "pt_BR" gives
            // language "pt" and locale "BR", and only the first two dash-separated parts are used.
            if (dashIndex > 0)
            {
                var parts = PlatformString.Split('-');
                LanguageCode = parts[0];
                LocaleCode = parts[1];
            }
            else
            {
                LanguageCode = PlatformString;
                LocaleCode = "";
            }
        }

        public override string ToString()
        {
            return PlatformString;
        }
    }
}
