using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BatMobile.Modules;
using BatMobile.Site.GED.Docs;
using BatMobile.Site.GED.Folders;
using BatMobile.Site.GED.Views;
using Newtonsoft.Json;
using Xunit;
using ApplicationModuleTileViewModel = BatMobile.Modules.Tiles.ApplicationModuleTileViewModel;

namespace BatMobile.Tests.Site
{
    public class GedTests : SignedInTests
    {
        [Fact]
        public void Ged_BrowsesFolders_DownloadsAndOpensADocument_DownloadAllFetchesTheRest() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            foreach (var name in new[] { "a.pdf", "b.txt" })
            {
                await JsonConvert.DeserializeObject<MyBaseDoc>($"{{'_id':'{name}','AttachmentName':'{name}','RelativePath':'\\\\Plans','ancestorId':'{d.Site.Id}',"
                    + $"'_attachments':{{'{name}':{{'content_type':'text/plain','revpos':1,'length':3}}}}}}").SaveForImport();
            }
            await new BatMobile.Site.SiteTileViewModel(d.Site).OpenSiteAsync();
            var home = (MultiModulesViewModel)((MultiModulesPage)SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !home.IsLoading);

            await ((ApplicationModuleTileViewModel)home.Modules.Single(m => m.Model.Module == ApplicationModule.GED)).OpenCommand.ExecuteAsync();
            var root = (GedViewModel)Assert.IsType<GedPage>(SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !root.IsLoading && root.TilesList.Any());
            // The folder's tile, the document's tile and the menu's "download all", tapped on screen.
            BatMobile.Tests.Minutes.MinutesSpace.Tap("Plans", "row");
            await AppTestHost.Until(() => SiteData.CurrentPage is GedPage p && p.ViewModel != root);
            var folder = (GedViewModel)Assert.IsType<GedPage>(SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !folder.IsLoading && folder.TilesList.Count == 2);
            Assert.Equal("Plans", folder.ListFolderBreadcrumb.Single().Name);

            var asked = new List<string>();
            using var server = Framework.FrameworkApp.Serve((r, b) => (200, "abc"), asked);
            AppTestHost.SignedInOnlineAt((string)AppTestHost.SettingsJson["DefaultHostApi"]);
            var doc = (GedTileViewModel)folder.TilesList[0];
            BatMobile.Tests.Minutes.MinutesSpace.Tap("a.pdf", "row");
            await AppTestHost.Until(() => asked.Count == 1 && doc.OpenCommand.CanExecute(null));
            Assert.Equal($"GET /webservices/chantierservices/{d.Site.Id}/geds/v2/a.pdf/attachment/a.pdf", asked.Single());
            string path = (await AppTestHost.OpenedAsync(() => doc.OpenCommand.ExecuteAsync())).Replace("open: ", "").Trim();
            Assert.Equal("abc", File.ReadAllText(path));

            BatMobile.Host.Platform.HostScreen.Tap(BatMobile.Host.Platform.HostScreen.Find(Wording.Business.downloadAll, "menu"));
            await AppTestHost.Until(() => asked.Count == 2 && ((GedTileViewModel)folder.TilesList[1]).DocumentDownloaded);
            Assert.Single(SiteData.Alerts);

            await folder.BreadcrumbGoToRootCommand.ExecuteAsync();
            Assert.Same(root, ((GedPage)SiteData.CurrentPage).ViewModel);
        });
    }
}
