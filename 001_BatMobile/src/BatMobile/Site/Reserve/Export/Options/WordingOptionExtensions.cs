/*
 * Gives each WordingOption three things: its current value from the export options view model, its
 * default text and its storage key. Only Defects is handled, and any other option gets an empty
 * string from all three methods.
 */
using System;
using static BatMobile.Site.Reserve.Export.Options.WordingOption;

namespace BatMobile.Site.Reserve.Export.Options
{
    public static class WordingOptionExtensions
    {
        static readonly string DefectsKey = "defects";

        public static string GetWordingValue(this WordingOption wording, ReservesExportOptionsViewModel optionsVM)
        {
            switch (wording)
            {
                case Defects:
                    // Trim strips surrounding whitespace. A null ElementsDesignation would throw
                    // NullReferenceException here.
                    return optionsVM.ElementsDesignation.Trim();
                default:
                    return string.Empty;
            }
        }

        public static string GetDefaultWording(this WordingOption wording)
        {
            switch (wording)
            {
                case Defects:
                    // The default is the reserves wording lower-cased with ToLower, which uses the
                    // current culture.
                    return Wording.Business.reserves.ToLower();

                default:
                    return string.Empty;
            }
        }

        public static string GetWordingKey(this WordingOption wording)
        {
            switch (wording)
            {
                case Defects:
                    return DefectsKey;

                default:
                    return string.Empty;
            }
        }
    }
}
