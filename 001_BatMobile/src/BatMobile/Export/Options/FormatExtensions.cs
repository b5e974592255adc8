/*
 * Gives Format values display text, wraps them in a view model whose ToString shows that text, and
 * decides which paper formats to offer based on the current translator language.
 */
using System;
using System.Collections.Generic;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Export.Options
{
    public static class FormatExtensions
    {
        public static string ValueToString(this Format format)
        {
            switch (format)
            {
                case Format.A3: return BatMobile.Wording.Skeleton.a3;
                case Format.A4: return BatMobile.Wording.Skeleton.a4;
            }
            return string.Empty;
        }

        /// <summary>
        /// A4 is always offered and comes first. A3 is added unless Translator.Language equals the
        /// short code of ENGLISH or FRENCH_CANADIAN, so for ENGLISH the list is just A4 and for any
        /// other language it is A4 then A3.
        /// </summary>
        public static IEnumerable<Format> GetAvailableFormats()
        {
            var formats = new List<Format>
            {
                Format.A4
            };
            if (!string.Equals(Translator.Language, DefaultLanguageExtensions.LangToShortString(DefaultLanguage.ENGLISH)) &&
                !string.Equals(Translator.Language, DefaultLanguageExtensions.LangToShortString(DefaultLanguage.FRENCH_CANADIAN)))
            {
                formats.Add(Format.A3);
            }
                
            return formats;
        }
    }

    public class FormatViewModel
    {
        public Format Format { get; set; }

        public FormatViewModel(Format format)
        {
            Format = format;
        }

        public override string ToString()
        {
            return Format.ValueToString();
        }
    }
}
