/*
 * Exposes the strings of one embedded resource table as static properties; each read looks up its
 * own property name through the shared ResourceManager.
 */
using System.Resources;

namespace SolbeRia.XForms.SDK.Wordings
{
    /// <summary>
    /// Texts of ReleaseNotes.resx.
    /// </summary>
    public static class ReleaseNotes
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager("SolbeRia.XForms.SDK.Wordings.ReleaseNotes", typeof(ReleaseNotes).Assembly);

        /// <summary>
        /// The property name is the resource key, so renaming a property without renaming its entry
        /// makes GetString return null.
        /// </summary>
        public static string exit => ResourceManager.GetString(nameof(exit));
        public static string mainTitle => ResourceManager.GetString(nameof(mainTitle));
        public static string videoLoadingError => ResourceManager.GetString(nameof(videoLoadingError));
    }
}
