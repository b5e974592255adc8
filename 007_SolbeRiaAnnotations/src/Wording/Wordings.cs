using System.Globalization;

namespace SolbeRia.Annotations.Wording
{
    /// <summary>
    /// Culture of the annotation library, set with the app's language.
    /// </summary>
    public static class Wordings
    {
        /// <summary>
        /// Culture the time stamp is written in; null until the app sets it (current culture then).
        /// </summary>
        public static CultureInfo Culture { get; private set; }

        public static void SetCulture(CultureInfo culture)
        {
            Culture = culture;
        }
    }
}
