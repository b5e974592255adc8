/*
 * Tests the support "send my data" transfer. A signed-in user opens the transfer popup from the
 * settings on a folder id, and the upload command runs against a local listener that records each
 * request. The listener stands in for the upload address in the settings JSON. Each test puts that
 * address back in a finally block, and the third test also puts the connectivity helper back.
 * After each test, Dispose returns the app to a not-yet-shown sign-in page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Services;
using BatMobile.Sites;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Settings;
using BatMobile.SkeletonImpl.Settings;
using BatMobile.Support;
using Rg.Plugins.Popup.Services;
using Xunit;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class SupportTransferTests : System.IDisposable
    {
        /// <summary>
        /// Leave logs out any session and sends the disappearing events, so the next test's
        /// SignedInAsync starts from the sign-in page as a fresh start would.
        /// </summary>
        public void Dispose() => Leave();

        /// <summary>
        /// The first send is answered 403 and must show the error and keep the popup. The second is
        /// answered 201 and must clear the message, close the popup and show the "over"
        /// notification.
        /// </summary>
        [Fact]
        public void SendMyData_ZipsTheUserFolder_AndPutsItInTheTypedFolder_ARefusalIsShown() => AppTestHost.Run(async () =>
        {
            var page = await SignedInAsync();
            var asked = new List<string>();
            string auth = null;
            var zips = new List<bool>();
            // The listener's lambda captures this variable, so setting it to 201 later changes the
            // answer to the next request only.
            int status = 403;
            string cloud = (string)AppTestHost.SettingsJson["SupportUploadUrl"];
            // The support cloud is a local listener, at the upload address of the settings.
            using (var listener = Serve((request, body) =>
            {
                // This is overwritten on every request, so the assertion after the block checks
                // the last one.
                auth = request.Headers["Authorization"];
                // "PK" is the signature that opens a zip archive, so each entry records whether
                // that request's body was an archive.
                zips.Add(body.StartsWith("PK"));
                return (status, "");
            }, asked))
            {
                // Prefixes holds the listener's single base address, and the upload paths land
                // under /webdav/.
                AppTestHost.SettingsJson["SupportUploadUrl"] = listener.Prefixes.Single() + "webdav/";
                try
                {
                    await ((SitesViewModel)page.ViewModel).SettingsManager.OpenSettingsAsync();
                    var settings = (SettingsViewModel)((SettingsPage)Nav.CurrentPage).ViewModel;
                    // The popup is opened only once the settings page has finished its startup
                    // action.
                    await AppTestHost.Until(() => !settings.IsActionRunning);
                    await settings.OpenTransfertPopupCommand.ExecuteAsync("folder-1");
                    var popup = (SupportTransfertPopup)PopupNavigation.Instance.PopupStack.Last();
                    var vm = (SupportTransfertViewModel)popup.BindingContext;
                    Assert.Equal("folder-1", vm.Id);

                    await vm.UploadUserDataCommand.ExecuteAsync(popup);
                    Assert.Equal(Wording.Business.uploadUserDataError, vm.ErrorMessage);
                    status = 201;
                    await vm.UploadUserDataCommand.ExecuteAsync(popup);
                    Assert.Equal("", vm.ErrorMessage);
                    Assert.DoesNotContain(popup, PopupNavigation.Instance.PopupStack);
                    await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<NotificationPopup>().Any(n => n.Notification.Text == Wording.Business.uploadDataUserOver));
                    await DisplayPopupService.Instance.CloseAllPopupAsync();
                }
                finally
                {
                    AppTestHost.SettingsJson["SupportUploadUrl"] = cloud;
                }
            }
            // The refused attempt and the accepted one PUT the same archive name, which begins
            // with the signed-in user's id u1.
            Assert.Equal(new[] { "PUT /webdav/u1_databases0.zip", "PUT /webdav/u1_databases0.zip" }, asked);
            // The folder id is sent as the Basic user name with an empty password, as in
            // "folder-1:" base64-encoded.
            Assert.Equal("Basic " + System.Convert.ToBase64String(Encoding.UTF8.GetBytes("folder-1:")), auth);
            Assert.Equal(new[] { true, true }, zips);
        });

        /// <summary>A support link scanned on the sites page opens the settings and their transfer popup, on the link's folder.</summary>
        [Fact]
        public void ScannedSupportLink_OpensTheTransferPopupOnItsFolder() => AppTestHost.Run(async () =>
        {
            var page = await SignedInAsync();
            await TapOverflowItemAsync(page, "\uF029");
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is BatMobile.ResourceNavigation.QRCodeScannerPopup);
            // The link's id query value, folder-2, becomes the Id of the transfer popup's view
            // model.
            BatMobile.Host.Platform.HostScreen.Scan("batmobile://supportupload?id=folder-2");
            await AppTestHost.Until(() => Nav.CurrentPage is SettingsPage && PopupNavigation.Instance.PopupStack.LastOrDefault() is SupportTransfertPopup);
            // Single also proves the scanner popup has closed and only the transfer popup remains.
            var popup = (SupportTransfertPopup)PopupNavigation.Instance.PopupStack.Single();
            Assert.Equal("folder-2", ((SupportTransfertViewModel)popup.BindingContext).Id);
            await DisplayPopupService.Instance.CloseAllPopupAsync();
        });

        /// <summary>
        /// A send waiting for a connection, then the settings opened again and a second send: the second is refused
        /// with a message, and the first, once the connection is back, sends its archive.
        /// </summary>
        [Fact]
        public void SendMyData_AgainWhileAnUploadWaitsForTheConnection_IsRefused_TheWaitingOneIsSent() => AppTestHost.Run(async () =>
        {
            var page = await SignedInAsync();
            var asked = new List<string>();
            string cloud = (string)AppTestHost.SettingsJson["SupportUploadUrl"];
            var connection = ApplicationServices.ConnectionHelper;
            // Not started: no network access known, until its change is raised below.
            var offline = new SolbeRia.XForms.SDK.Services.ConnectivityService();
            // This calls the service's private change handler by reflection with Internet access,
            // as if the network had just come back.
            System.Action connect = () => typeof(SolbeRia.XForms.SDK.Services.ConnectivityService).GetMethod("OnConnectivityChanged", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(offline, new object[] { null, new Xamarin.Essentials.ConnectivityChangedEventArgs(Xamarin.Essentials.NetworkAccess.Internet) });
            using (var listener = Serve((request, body) => (201, ""), asked))
            {
                AppTestHost.SettingsJson["SupportUploadUrl"] = listener.Prefixes.Single() + "webdav/";
                // With the fresh, never-started service as the helper, the upload sees no known
                // network and waits.
                ApplicationServices.ConnectionHelper = offline;
                try
                {
                    await OpenTransferPopupAsync(page);
                    var first = (SupportTransfertPopup)PopupNavigation.Instance.PopupStack.Last();
                    var waiting = (SupportTransfertViewModel)first.BindingContext;
                    // The command is not awaited here. Its task stays pending while the upload
                    // waits for the connection.
                    var upload = waiting.UploadUserDataCommand.ExecuteAsync(first);
                    // When it is loading but no longer copying, the archive has been made and only
                    // the network wait is left.
                    await AppTestHost.Until(() => waiting.IsLoading && !waiting.IsCopying);
                    // The popup and the notice closed, then the settings left.
                    await DisplayPopupService.Instance.CloseAllPopupAsync();
                    BatMobile.Host.Platform.HostScreen.Back();
                    await AppTestHost.Until(() => Nav.CurrentPage == page);

                    await OpenTransferPopupAsync(page);
                    var second = (SupportTransfertPopup)PopupNavigation.Instance.PopupStack.Last();
                    var vm = (SupportTransfertViewModel)second.BindingContext;
                    await vm.UploadUserDataCommand.ExecuteAsync(second);
                    // The second send is refused with the in-progress message and makes no
                    // request, and its popup stays open.
                    Assert.Equal(Wording.Business.uploadUserDataInProgress, vm.ErrorMessage);
                    Assert.Contains(second, PopupNavigation.Instance.PopupStack);

                    connect();
                    // Raising the change lets the first upload go on and finish.
                    await AppTestHost.Until(() => upload.IsCompleted);
                    await DisplayPopupService.Instance.CloseAllPopupAsync();
                }
                finally
                {
                    // The change is raised again here, so a failure before the first raise still
                    // releases the waiting upload before the helper is restored.
                    connect();
                    ApplicationServices.ConnectionHelper = connection;
                    AppTestHost.SettingsJson["SupportUploadUrl"] = cloud;
                }
            }
            // Exactly one PUT reached the listener, and it came from the waiting upload.
            Assert.Equal(new[] { "PUT /webdav/u1_databases0.zip" }, asked);
        });

        /// <summary>The settings opened from the sites page, then their "send my data" popup on the folder folder-1.</summary>
        private static async Task OpenTransferPopupAsync(SitesPage page)
        {
            await ((SitesViewModel)page.ViewModel).SettingsManager.OpenSettingsAsync();
            var settings = (SettingsViewModel)((SettingsPage)Nav.CurrentPage).ViewModel;
            // As in the first test, the transfer popup opens only after the settings' startup
            // action ends.
            await AppTestHost.Until(() => !settings.IsActionRunning);
            await settings.OpenTransfertPopupCommand.ExecuteAsync("folder-1");
        }
    }
}
