/*
 * Tests three behaviors of the settings area. The documentation button opens one of two PDFs
 * chosen in a popup. A language flag tapped on the host's screen changes both the app's language
 * and the saved language. A sign-in after a version change shows the release notes. The first two
 * tests reach settings through the sites page's overflow item, while the last one only signs in.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using BatMobile.Host.Platform;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Settings;
using BatMobile.Skeleton.Settings.Documentation;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK.Controls.ReleaseNotes.Views;
using Xamarin.Forms;
using Xunit;
using static BatMobile.Tests.AppTestHost;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class SettingsTests : System.IDisposable
    {
        public void Dispose() => Leave();

        [Fact]
        public void Documentation_EachChoiceOpensItsPdf() => AppTestHost.Run(async () =>
        {
            var sites = await SignedInAsync();
            await TapOverflowItemAsync(sites, "\uF013");
            await Until(() => Nav.CurrentPage is SettingsPage);
            var settings = (SettingsPage)Nav.CurrentPage;
            await Until(() => !settings.ViewModel.IsLoading);
            // The one button bound to the view model's documentation command.
            var docButton = Views(settings).OfType<Button>().Single(b => b.Command == ((SettingsViewModelBase)settings.ViewModel).OpenDocCommand);

            // Each choice must give its own file name in the cache directory.
            foreach (var (choice, file) in new[] { (DocumentationChoice.Standard, "documentation.pdf"), (DocumentationChoice.Subcontractor, "documentation_sous_traitant.pdf") })
            {
                string opened = await OpenedAsync(async () =>
                {
                    // Fires the button as a click would; the command then waits for a choice in
                    // the popup.
                    docButton.SendClicked();
                    await Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is DocumentationChoicesPopup);
                    await TapAsync(PopupNavigation.Instance.PopupStack.Last(), b => Equals(b.CommandParameter, choice));
                    // Waiting for the button to be enabled again with no popup left ensures the
                    // opening has finished before the captured output is read.
                    await Until(() => docButton.IsEnabled && PopupNavigation.Instance.PopupStack.Count == 0);
                });
                string path = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, file);
                Assert.Equal($"open: {path}\n", opened);
                // The written file starts with the PDF header.
                Assert.StartsWith("%PDF-", File.ReadAllText(path));
            }
            Assert.Empty(Alerts);
        });

        /// <summary>A language flag, told on screen by its image's name, switches the app's language and keeps it for the user.</summary>
        [Fact]
        public void LanguageFlag_TappedOnScreen_SetsTheLanguage() => AppTestHost.Run(async () =>
        {
            var sites = await SignedInAsync();
            await TapOverflowItemAsync(sites, "\uF013");
            await Until(() => Nav.CurrentPage is SettingsPage);
            var settings = (SettingsViewModelBase)((SettingsPage)Nav.CurrentPage).ViewModel;
            // Keeps the current language so it can be restored at the end.
            string before = BatMobile.SDK.Loc.Translator.Language;
            // Find locates the row whose image is named englishFlag.png.
            HostScreen.Tap(HostScreen.Find("englishFlag.png", "row"));
            // Both the saved connection language and the translator must change.
            await Until(() => ApplicationServices.UserConnection.UserLanguage == "en-GB" && BatMobile.SDK.Loc.Translator.Language == "en-GB");
            await settings.ChangeSelectedLanguageAsync(BatMobile.SDK.Utils.DefaultLanguageExtensions.GetDefaultLanguageFromShortString(before));
        });

        /// <summary>After an update, the first sign-in shows the current version's release notes (the version the app last ran as is older).</summary>
        [Fact]
        public void AfterAnUpdate_TheSignInShowsTheReleaseNotes() => AppTestHost.Run(async () =>
        {
            // Reaches the private static cache of the version tracking library; clearing it lets
            // the file written next be read again.
            var tracked = typeof(Xamarin.Essentials.VersionTracking).GetField("_versions", BindingFlags.NonPublic | BindingFlags.Static);
            string file = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "VersionTracking.txt");
            // Records an older version as the one the app last ran as.
            File.WriteAllText(file, "0.1.0");
            tracked.SetValue(null, null);
            try
            {
                await SignedInAsync();
                await Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is ReleaseNotesPopup);
                var popup = (ReleaseNotesPopup)PopupNavigation.Instance.PopupStack.Last();
                // Checks the version the release notes are shown for.
                Assert.Equal("14.2.0", ((SolbeRia.XForms.SDK.Controls.ReleaseNotes.ReleaseNotesViewModel)popup.BindingContext).Version);
                popup.CloseCommand.Execute(null);
                await Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            }
            finally
            {
                // Restores the running version and clears the cache again, so later sign-ins show
                // no release notes.
                File.WriteAllText(file, Xamarin.Essentials.AppInfo.VersionString);
                tracked.SetValue(null, null);
            }
        });
    }
}
