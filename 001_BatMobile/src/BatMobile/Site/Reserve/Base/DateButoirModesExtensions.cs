/*
 * Turns a DateButoirModes value into display text and into a "yyyyMMdd" sort key. Ordering by that
 * key puts Asap first, then concrete dates, then Na and dateless entries last.
 */
using BatMobile.Site.Reserve.Base;
using System;

namespace BatMobile.Site.Reserve.Base
{
    public static class DateButoirModesExtensions
    {
        public static string ValueToString(this DateButoirModes mode)
        {
            switch (mode)
            {
                case DateButoirModes.Na:
                    return Wording.Business.na;
                case DateButoirModes.Date:
                    return Wording.Business.date;
                case DateButoirModes.Asap:
                    return Wording.Business.asap;
                // Unlisted modes fall back to the date wording.
                default:
                    return Wording.Business.date;
            }
        }

        public static string GetStringToSort(this DateButoirModes mode, DateTime? date = null)
        {
            switch (mode)
            {
                case DateButoirModes.Na:
                    // The largest possible date gives the highest key, so Na sorts after every
                    // real date.
                    return DateTime.MaxValue.ToString("yyyyMMdd");
                case DateButoirModes.Asap:
                    // The smallest possible date gives the lowest key, so Asap sorts before every
                    // real date.
                    return DateTime.MinValue.ToString("yyyyMMdd");
                case DateButoirModes.Date:
                    // A Date mode with no date gets the same key as Na and sorts with it.
                    return (date == null ? DateTime.MaxValue : date.Value).ToString("yyyyMMdd");
                default:
                    return (date == null ? DateTime.MaxValue : date.Value).ToString("yyyyMMdd");
            }
        }
    }
}
