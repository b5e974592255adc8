using System.Collections.Generic;
using System.Linq;
using BatMobile.Modules;
using BatMobile.SDK.Controls.FontControls;
using BatMobile.Site;
using BatMobile.Site.GED.Docs;
using BatMobile.Site.GED.Views;
using DLToolkit.Forms.Controls;
using Newtonsoft.Json;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace BatMobile.Tests.Site
{
    public class SitesPageTilesTests : SignedInTests
    {
        /// <summary>A view and the views in it, the rows of a list included.</summary>
        private static IEnumerable<Element> Views(Element e) => new[] { e }.Concat((e is ListView list ? ((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<Element>()
            : ((IElementController)e).LogicalChildren).ToList().SelectMany(Views));

        private static IEnumerable<string> Texts(Element e) => Views(e).OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrWhiteSpace(t));

        private static void Tap(ContentButton button) => button.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(button);

        [Fact]
        public void SitesPage_ShowsTheSiteAndFavouriteTiles_ATileOpensTheSite_TheDocumentsPageShowsFoldersAndFiles() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            foreach (var name in new[] { "a.pdf", "b.txt" })
            {
                await JsonConvert.DeserializeObject<MyBaseDoc>($"{{'_id':'{name}','AttachmentName':'{name}','RelativePath':'\\\\Plans','ancestorId':'{d.Site.Id}',"
                    + $"'_attachments':{{'{name}':{{'content_type':'text/plain','revpos':1,'length':3}}}}}}").SaveForImport();
            }
            var lists = Views(SiteData.CurrentPage).OfType<FlowListView>().ToList();
            var tile = Views(lists[0]).OfType<SiteTileView>().Single();
            Assert.Contains("Site A", Texts(tile));
            Assert.Empty(Views(lists[1]).OfType<SiteTileView>());

            Views(tile).OfType<AwesomeButton>().Single().SendClicked();
            await AppTestHost.Until(() => Views(lists[1]).OfType<SiteTileView>().Any());
            var favourite = Views(lists[1]).OfType<SiteTileView>().Single();
            Assert.Contains("Site A", Texts(favourite));

            Tap(Views(favourite).OfType<ContentButton>().First());
            await AppTestHost.Until(() => SiteData.CurrentPage is MultiModulesPage home && !home.ViewModel.IsLoading);
            Tap(Views(SiteData.CurrentPage).OfType<ContentButton>().First(b => (b.BindingContext as Modules.Tiles.ApplicationModuleTileViewModel)?.Model.Module == ApplicationModule.GED));
            await AppTestHost.Until(() => SiteData.CurrentPage is GedPage root && !root.ViewModel.IsLoading && Views(root).OfType<GEDTile>().Any());

            Tap(Views(Views(SiteData.CurrentPage).OfType<GEDTile>().Single(t => Texts(t).Contains("Plans"))).OfType<ContentButton>().First());
            await AppTestHost.Until(() => SiteData.CurrentPage is GedPage folder && !folder.ViewModel.IsLoading && Views(folder).OfType<GEDTile>().Count() == 2);
            Assert.Equal(new[] { "a.pdf", "b.txt" }, Views(SiteData.CurrentPage).OfType<GEDTile>().Select(t => Texts(t).Single(x => x.Contains('.'))));
        });
    }
}
