/*
 * Opens the pre-synchronization popup from the sites page's primary bar item, with one site saved
 * locally and a local server listing that same site. It then taps the site's check box through the
 * host's screen model. It checks that the site's tick flips and that a button shows the selection
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using BatMobile.Site;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization.PreSynchronization;
using Rg.Plugins.Popup.Services;
using BatMobile.Host.Platform;
using BatMobile.SDK.Controls.Tile;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using Xunit;
using static BatMobile.Tests.AppTestHost;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class PreSynchroTests : System.IDisposable
    {
        public void Dispose() => Leave();

        [Fact]
        public void SitesSync_ThePopupsRowsTickThroughTheirButtons() => AppTestHost.Run(async () =>
        {
            var page = await SignedInAsync();
            // Saves one site locally so the popup's tree has a row for it.
            await new SiteModel("site1").SaveForImport();
            using (ServeOnline((request, body) =>
            {
                string path = request.Url.AbsolutePath;
                if (path.EndsWith("/refresh")) return (200, "{\"access_token\":\"a1\",\"refresh_token\":\"r1\"}");
                if (path.EndsWith("/currentuser")) return (200, "{\"id\":\"u1\",\"username\":\"bob\",\"userKey\":\"k-u1\",\"spaceIds\":[\"s1\"],\"typeBySpace\":{\"s1\":2}}");
                // The infos service lists the same site id as the one saved locally.
                if (path.StartsWith("/webservices/chantierservices/infos")) return (200, "{\"rows\":[{\"id\":\"site1\",\"key\":[\"site1\",1],\"doc\":{\"$type\":\"SiteModel\",\"_id\":\"site1\"}}]}");
                if (path.StartsWith("/webservices/structureservices")) return (200, "{\"_id\":\"SitesStructure\"}");
                // Other requests get an empty row list when they ask for documents, and an empty
                // object otherwise.
                return (200, request.QueryString["includedoc"] != null ? "{\"rows\":[]}" : "{}");
            }, new List<string>()))
            {
                await TapAsync(Bar(page), b => b.BindingContext == page.ToolBarItemsPrimary.Single(i => i.Text == "\uF021"));
                await Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is PreSynchroPopup);
                var popup = (PreSynchroPopup)PopupNavigation.Instance.PopupStack.Last();
                var vm = (PreSynchroViewModel)popup.BindingContext;
                // Waits for loading to end before reading the tree, which then holds a single site
                // node.
                await Until(() => !vm.IsLoading);
                var site = (PreSynchroSiteViewModel)vm.PreSynchroPartsTree.OfType<INode<TileViewModel>>().Single().Data;
                // Remembers the starting tick, so the test passes whichever state the row starts
                // in.
                bool ticked = site.IsChecked;

                // The tree builds its rows' views in the background. The row's check box, tapped on screen, is passed through
                // to the row's button (the box takes no input); the synchronize button counts the ticked site.
                bool Box(ScreenLine l) => l.Kind == "checkbox" && l.View is Xamarin.Forms.CheckBox c && (c.BindingContext as INode<TileViewModel>)?.Data == site;
                // Box picks the screen line of the check box bound to this site's node; the wait
                // covers the background build of the row views.
                await Until(() => HostScreen.Lines().Any(Box));
                // Taps by the line's number, as a tap on screen would.
                HostScreen.Tap(HostScreen.Lines().First(Box).Number);

                Assert.NotEqual(ticked, site.IsChecked);
                // After the tap, some button's text equals the view model's selection string.
                Assert.Contains(HostScreen.Lines(), l => l.Kind == "button" && l.Text == vm.SelectedSitesString);
                // Closes the popups so the next test starts without them.
                await BatMobile.Services.DisplayPopupService.Instance.CloseAllPopupAsync();
            }
        });
    }
}
