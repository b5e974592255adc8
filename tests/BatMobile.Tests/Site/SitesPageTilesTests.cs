using System.Linq;
using BatMobile.Host.Platform;
using BatMobile.Modules;
using BatMobile.Site.GED.Docs;
using BatMobile.Site.GED.Views;
using Newtonsoft.Json;
using Xunit;

namespace BatMobile.Tests.Site
{
    public class SitesPageTilesTests : SignedInTests
    {
        private static bool Shows(string text) => HostScreen.Lines().Any(l => l.Text.Contains(text));

        [Fact]
        public void SitesPage_ShowsTheSiteAndFavouriteTiles_ATileOpensTheSite_TheDocumentsPageShowsFoldersAndFiles() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            foreach (var name in new[] { "a.pdf", "b.txt" })
            {
                await JsonConvert.DeserializeObject<MyBaseDoc>($"{{'_id':'{name}','AttachmentName':'{name}','RelativePath':'\\\\Plans','ancestorId':'{d.Site.Id}',"
                    + $"'_attachments':{{'{name}':{{'content_type':'text/plain','revpos':1,'length':3}}}}}}").SaveForImport();
            }
            // The site's tile: its star makes it a favourite, which the favourites tab shows.
            Assert.True(Shows("Site A"));
            HostScreen.Tap(HostScreen.Find("<f005>", "button"));
            HostScreen.Tap(HostScreen.Find(Wording.Business.myFavorites.ToUpperInvariant()));
            await AppTestHost.Until(() => Shows("Site A"));

            HostScreen.Tap(HostScreen.Find("Site A"));
            await AppTestHost.Until(() => SiteData.CurrentPage is MultiModulesPage home && !home.ViewModel.IsLoading);
            HostScreen.Tap(HostScreen.Find("GED"));
            await AppTestHost.Until(() => SiteData.CurrentPage is GedPage root && !root.ViewModel.IsLoading && Shows("Plans"));
            HostScreen.Tap(HostScreen.Find("Plans"));
            await AppTestHost.Until(() => Shows("a.pdf"));
            Assert.True(Shows("b.txt"));
        });
    }
}
