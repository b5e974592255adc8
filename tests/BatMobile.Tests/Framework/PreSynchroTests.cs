using System.Collections.Generic;
using System.Linq;
using BatMobile.Site;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization.PreSynchronization;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK.Controls.Buttons;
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
            await new SiteModel("site1").SaveForImport();
            using (ServeOnline((request, body) =>
            {
                string path = request.Url.AbsolutePath;
                if (path.EndsWith("/refresh")) return (200, "{\"access_token\":\"a1\",\"refresh_token\":\"r1\"}");
                if (path.EndsWith("/currentuser")) return (200, "{\"id\":\"u1\",\"username\":\"bob\",\"userKey\":\"k-u1\",\"spaceIds\":[\"s1\"],\"typeBySpace\":{\"s1\":2}}");
                if (path.StartsWith("/webservices/chantierservices/infos")) return (200, "{\"rows\":[{\"id\":\"site1\",\"key\":[\"site1\",1],\"doc\":{\"$type\":\"SiteModel\",\"_id\":\"site1\"}}]}");
                if (path.StartsWith("/webservices/structureservices")) return (200, "{\"_id\":\"SitesStructure\"}");
                return (200, request.QueryString["includedoc"] != null ? "{\"rows\":[]}" : "{}");
            }, new List<string>()))
            {
                await TapAsync(Bar(page), b => b.BindingContext == page.ToolBarItemsPrimary.Single(i => i.Text == "\uF021"));
                await Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is PreSynchroPopup);
                var popup = (PreSynchroPopup)PopupNavigation.Instance.PopupStack.Last();
                var vm = (PreSynchroViewModel)popup.BindingContext;
                await Until(() => !vm.IsLoading);
                var site = (PreSynchroSiteViewModel)vm.PreSynchroPartsTree.OfType<INode<TileViewModel>>().Single().Data;
                bool ticked = site.IsChecked;

                // The tree builds its rows' views in the background.
                await Until(() => Views(popup).OfType<ContentButton>().Any(b => b.Command == vm.SwitchItemCheckedCommand));
                await TapAsync(popup, b => b.Command == vm.SwitchItemCheckedCommand);

                Assert.NotEqual(ticked, site.IsChecked);
                await BatMobile.Services.DisplayPopupService.Instance.CloseAllPopupAsync();
            }
        });
    }
}
