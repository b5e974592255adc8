using System;
using System.Linq;

namespace BatMobile.SDK.Utils
{
    public static class DefaultLanguageExtensions
    {
        /// <summary>
        /// The culture name of the language, as Translator lists it: "fr", "en-GB", "en-US", "fr-CA".
        /// </summary>
        public static string LangToShortString(this DefaultLanguage language)
        {
            switch (language)
            {
                case DefaultLanguage.ENGLISH_GBR:
                    return "en-GB";
                case DefaultLanguage.ENGLISH:
                    return "en-US";
                case DefaultLanguage.FRENCH_CANADIAN:
                    return "fr-CA";
                default:
                    return "fr";
            }
        }

        /// <summary>
        /// The language of a culture name; an unknown name gives the default language, French.
        /// </summary>
        public static DefaultLanguage GetDefaultLanguageFromShortString(string language)
            => ((DefaultLanguage[])Enum.GetValues(typeof(DefaultLanguage))).FirstOrDefault(l => l.LangToShortString() == language);
    }
}
