/*
 * Checks the space switcher and the licences menu of a signed-in user. In the switch test, the
 * server lists spaces but answers 403 on every other path, so the licences request for the chosen
 * space fails. The app must then keep the current space in the session, the user connection and
 * the local database. The other test checks that a menu item opens the licences web app.
 */
using System.Collections.Generic;
using System.Linq;
using BatMobile.Database;
using BatMobile.Sites;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Spaces;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK.Utils;
using Xunit;
using static BatMobile.Tests.AppTestHost;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class SpaceTests : System.IDisposable
    {
        public void Dispose() => Leave();

        [Fact]
        public void SwitchSpace_ThePickerListsTheServersSpaces_TheLicencesServiceRefuses_TheUserStaysOnHisSpace() => AppTestHost.Run(async () =>
        {
            var page = await SignedInAsync();
            var asked = new List<string>();
            using (ServeOnline((request, body) =>
            {
                string path = request.Url.AbsolutePath;
                if (path.EndsWith("/refresh")) return (200, "{\"access_token\":\"a1\",\"refresh_token\":\"r1\"}");
                // The server lists B before A and adds a third entry with type 1. The picker below
                // must show only A and B, with A first and marked as the current space.
                if (path.EndsWith("/spaces")) return (200, "[{\"id\":\"s2\",\"sourceId\":\"s2\",\"name\":\"B\"},{\"id\":\"s1\",\"sourceId\":\"s1\",\"name\":\"A\"},{\"id\":\"l\",\"type\":1}]");
                if (path.EndsWith("/invitations")) return (200, "[]");
                // Every unmatched path gets 403, including the licences request sent after a space
                // is picked.
                return (403, "{}");
            }, asked))
            {
                // This call is not awaited because it waits on the picker popup, which the test
                // answers before it awaits the switch.
                var switching = ((SitesViewModel)page.ViewModel).SessionManager.SwitchSpaceCommand.ExecuteAsync();
                await Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is SpacePickerPopup);
                var picker = (SpaceSelectionViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
                Assert.Equal(new[] { ("A", true), ("B", false) }, picker.Spaces.Select(s => (s.Name, s.IsCurrentSpace)));
                // Spaces[1] is B, the space other than the current one.
                await picker.SelectSpaceCommand.ExecuteAsync(picker.Spaces[1]);
                await switching;
            }

            // The licences of the chosen space are refused: the app stays on its space and database and tells why.
            Assert.Contains("GET /microservice-licenses/mylicenses", asked);
            Assert.Empty(PopupNavigation.Instance.PopupStack.OfType<SpacePickerPopup>());
            Assert.Equal(("s1", "s1", "s1"), (ApplicationServices.Session.Space.SourceId, ApplicationServices.UserConnection.Space.SourceId, UserSpaceDatabaseManager.Instance.Infos.Space));
            Assert.False(page.ViewModel.IsLoading);
            Assert.Contains("Forbidden", Alerts.Single().Message);
        });

        [Fact]
        public void LicencesMenu_OpensTheLicencesWebApp() => AppTestHost.Run(async () =>
        {
            var page = await SignedInAsync();
            // The test waits for the popup stack to empty so that the opened page has been
            // recorded before OpenedAsync returns.
            string opened = await OpenedAsync(async () => { await TapOverflowItemAsync(page, "\uF5F3"); await Until(() => PopupNavigation.Instance.PopupStack.Count == 0); });
            Assert.Equal("open: http://127.0.0.1:8080/licences\n", opened);
        });
    }
}
