using System;
using System.Reflection;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Controls.ReleaseNotes.Views;
using SolbeRia.XForms.SDK.Services;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes
{
    /// <summary>
    /// Opens the release notes of a version in a popup; the application gives at its start how to
    /// read them, what to do once they are closed, and the assembly holding their images and videos.
    /// </summary>
    public static class ReleaseNotesService
    {
        private static Func<Version, Task<ReleaseNotes>> _getReleaseNotes;
        private static Action<Version, bool> _onReleaseNotesClosed;

        public static Assembly AssetsAssembly { get; private set; }

        public static void Initialize(Func<Version, Task<ReleaseNotes>> getReleaseNotes, Action<Version, bool> onReleaseNotesClosed, Assembly assetsAssembly)
        {
            _getReleaseNotes = getReleaseNotes;
            _onReleaseNotesClosed = onReleaseNotesClosed;
            AssetsAssembly = assetsAssembly;
        }

        /// <summary>
        /// Shows the notes of the version; nothing when there are none.
        /// </summary>
        public static async Task OpenReleaseNotes(Version version)
        {
            var notes = await _getReleaseNotes(version);
            if (notes != null)
                await ServicesManager.DisplayPopupService.PushPopupAsync(new ReleaseNotesPopup(new ReleaseNotesViewModel(notes)));
        }

        /// <summary>
        /// Tells the application that the notes of the version were closed, all pages seen or not.
        /// </summary>
        public static void OnReleaseNotesClosed(Version version, bool fullyWatched) => _onReleaseNotesClosed?.Invoke(version, fullyWatched);
    }
}
