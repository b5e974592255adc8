using SolbeRia.XForms.SDK.Wordings;

namespace SolbeRia.XForms.SDK.Utils
{
    public enum DateFormat
    {
        /// <summary>
        /// Day is the first member, so it is the default value.
        /// </summary>
        Day, Week
    }

    public static class DateFormatExtensions
    {
        /// <summary>
        /// The letter that follows a number of days or weeks ("3j", "2s").
        /// </summary>
        public static string GetDateFormatInitialLetter(this DateFormat dateFormat, bool isSingular)
        {
            return dateFormat == DateFormat.Week ? General.weekLetter : General.dayLetter;
        }
    }
}
