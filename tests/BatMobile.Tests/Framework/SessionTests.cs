/*
 * Signs a remembered user in offline and runs two checks from the sites page. Going back at the
 * root asks to sign out and signs out only when confirmed. The settings page saves the chosen
 * language on the connection and two switches in the user's settings.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Sites;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Settings;
using BatMobile.Skeleton.Users;
using BatMobile.SDK.Utils;
using BatMobile.SkeletonImpl.Settings;
using SolbeRia.XForms.SDK.Utils;
using Xunit;
using static BatMobile.Tests.AppTestHost;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class SessionTests : System.IDisposable
    {
        public void Dispose() => Leave();

        /// <summary>Offline sign-in of the remembered user: the sites page, the root of every user.</summary>
        private static async Task<SitesViewModel> SignedInAsync()
        {
            var vm = await SignInPageAsync();
            PointServersAt(FreeHost());
            // Writes the user database and the saved connection that InitAsync then picks up to go
            // straight to the sites page.
            await RememberUserAsync();
            await vm.InitAsync();
            return (SitesViewModel)((SitesPage)Nav.CurrentPage).ViewModel;
        }

        [Fact]
        public void BackAtTheRoot_AsksToSignOut_RefusedStays_ConfirmedSignsOut() => AppTestHost.Run(async () =>
        {
            var sites = await SignedInAsync();
            Alerts.Clear();

            // AlertAnswer is the reply the test host gives to the sign-out question; false keeps
            // the page, and NavigateBackAsync returns false.
            AlertAnswer = false;
            Assert.False(await sites.NavigateBackAsync());
            Assert.IsType<SitesPage>(Nav.CurrentPage);

            AlertAnswer = true;
            Assert.True(await sites.NavigateBackAsync());
            await AppTestHost.Until(() => Nav.CurrentPage is AuthenticationPage);

            // One question per back press, both with the same title key.
            Assert.Equal(new[] { "logoutTitle", "logoutTitle" }, Alerts.Select(a => a.Title));
            Assert.Null(ApplicationServices.Session);
            // Signing out also drops the refresh token, so the connection can no longer reconnect.
            Assert.Null(ApplicationServices.UserConnection.RefreshToken);
            Assert.False(ApplicationServices.UserConnection.CanConnect());
        });

        [Fact]
        public void Settings_SaveTheLanguageOnTheConnection_AndTheSwitchesInTheUserSettings() => AppTestHost.Run(async () =>
        {
            var sites = await SignedInAsync();
            await sites.SettingsManager.OpenSettingsAsync();
            var settings = (SettingsViewModel)((SettingsPage)Nav.CurrentPage).ViewModel;

            await settings.ChangeSelectedLanguageAsync(DefaultLanguage.ENGLISH_GBR);
            await ((MutexAsyncCommand)settings.ToggleThumbnailsDeactivationCommand).ExecuteAsync();
            await ((MutexAsyncCommand)settings.ToggleAndroidCameraIntegratedCommand).ExecuteAsync();

            Assert.Equal("en-GB", ApplicationServices.UserConnection.UserLanguage);
            // Exactly the second of the four language flags is selected after switching to
            // English.
            Assert.Equal(new[] { false, true, false, false }, settings.Flags.Select(f => f.IsSelected));
            // Flushes the serialization cache before the settings are read back, so the reads
            // check what was saved.
            SerializationCache.Instance.Flush();
            // Thumbnails are stored in the user's space settings, while the camera switch is
            // stored per user key.
            Assert.True((await UserSpaceSettings.GetCurrentSettingsAsync()).AreThumbnailsDeactivated);
            Assert.True((await UserSettings.GetCurrentSettingsAsync("k-u1")).AndroidPhotoIntegrated);
            // Restores French for later tests.
            await settings.ChangeSelectedLanguageAsync(DefaultLanguage.FRENCH);
        });
    }
}
