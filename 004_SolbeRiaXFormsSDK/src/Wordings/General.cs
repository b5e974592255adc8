/*
 * Exposes the SDK's General texts through one ResourceManager. Each property looks up its text by
 * its own name in the current UI culture, so a property with no matching resource key gives null.
 */
using System.Resources;

namespace SolbeRia.XForms.SDK.Wordings
{
    /// <summary>
    /// Texts of General.resx.
    /// </summary>
    public static class General
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager("SolbeRia.XForms.SDK.Wordings.General", typeof(General).Assembly);

        public static string close => ResourceManager.GetString(nameof(close));
        public static string dayLetter => ResourceManager.GetString(nameof(dayLetter));
        public static string no => ResourceManager.GetString(nameof(no));
        public static string weekLetter => ResourceManager.GetString(nameof(weekLetter));
        public static string yes => ResourceManager.GetString(nameof(yes));
    }
}
