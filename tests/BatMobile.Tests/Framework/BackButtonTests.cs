/*
 * Checks the device back button against the popup stack. With the help popup open, a back press
 * closes it and is consumed; with no popup left, the press goes on to the activity's own handling.
 */
using System.Linq;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using Rg.Plugins.Popup.Services;
using Xunit;
using static BatMobile.Tests.AppTestHost;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class BackButtonTests : System.IDisposable
    {
        public void Dispose() => Leave();

        [Fact]
        public void BackButton_ClosesTheHelpPopup_ThenGoesToTheActivity() => AppTestHost.Run(async () =>
        {
            var vm = await SignInPageAsync();
            await vm.OpenHelpPopupCommand.ExecuteAsync();
            Assert.IsType<ContactPopup>(PopupNavigation.Instance.PopupStack.Single());

            // As MainActivity.OnBackPressed hands the device's back button over.
            bool activityBack = false;
            // True means the popup layer handled the press, so the activity callback must not run.
            Assert.True(Rg.Plugins.Popup.Popup.SendBackPressed(() => activityBack = true));
            await Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.False(activityBack);
            Assert.IsType<AuthenticationPage>(Nav.CurrentPage);

            // With no popup left, SendBackPressed returns false and calls the fallback.
            Assert.False(Rg.Plugins.Popup.Popup.SendBackPressed(() => activityBack = true));
            Assert.True(activityBack);
        });
    }
}
