using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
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
            await StoreDocumentsAsync(d, "Plans", "a.pdf", "b.txt");
            var root = await OpenGedAsync(d);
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

        /// <summary>
        /// A document stored in the current attachments format (no old attachments blob) keeps its attachment through
        /// the sign-in's attachments migration, which runs for a store last synchronized before 14.0.0.
        /// </summary>
        [Fact]
        public void GedAttachmentsMigration_KeepsTheAttachmentsOfADocumentWithoutOldBlob() => AppTestHost.Run(async () =>
        {
            string id = Guid.NewGuid().ToString("N");
            await SignInWithADocumentSyncedBefore14Async(id, JsonConvert.DeserializeObject<MyBaseDoc>($"{{'_id':'doc{id}','AttachmentName':'a.pdf','RelativePath':'\\\\Plans','ancestorId':'site{id}',"
                + "'_attachments':{'a.pdf':{'content_type':'application/pdf','revpos':1,'length':3}}}"));
            // The sites page's load ran the migrations.
            Assert.NotNull(await BatMobile.Skeleton.Save.LazySerialization.GetAsync<BatMobile.Database.Migration.ExecutedMigration>("GedAttachmentsMigration"));

            BatMobile.Skeleton.Save.SerializationCache.Instance.Flush();
            var doc = await BatMobile.Skeleton.Save.LazySerialization.GetAsync<MyBaseDoc>("doc" + id);
            // The document still reads, with its attachment.
            Assert.NotNull(doc);
            Assert.Equal(3, doc.FileSize);
        });

        /// <summary>
        /// Two users of one device, each with a store last synchronized before 14.0.0 and a document in the old attachments
        /// format, sign in one after the other: the second one's migration also carries the document's attachment over.
        /// </summary>
        [Fact]
        public void GedAttachmentsMigration_MigratesTheOldAttachmentsOfEachUserSigningIn() => AppTestHost.Run(async () =>
        {
            foreach (var id in new[] { Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N") })
            {
                var old = JsonConvert.DeserializeObject<MyBaseDoc>($"{{'_id':'doc{id}','AttachmentName':'a.pdf','RelativePath':'\\\\Plans','ancestorId':'site{id}'}}");
                old.DeprecatedAttachmentsBlob = "{'a.pdf':{'content_type':'application/pdf','revpos':1,'length':3}}";
                await SignInWithADocumentSyncedBefore14Async(id, old);

                BatMobile.Skeleton.Save.SerializationCache.Instance.Flush();
                Assert.Equal(3, (await BatMobile.Skeleton.Save.LazySerialization.GetAsync<MyBaseDoc>("doc" + id)).FileSize);
            }
        });

        /// <summary>
        /// A document the server keeps refusing (401): a token refresh that fails reaches its download, and the next
        /// download refreshes once, asks again and ends in a message.
        /// </summary>
        [Fact]
        public void Ged_ADocumentStillRefusedAfterATokenRefresh_EndsInAMessage() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            await StoreDocumentsAsync(d, "", "a.pdf", "b.txt");
            var root = await OpenGedAsync(d);
            await AppTestHost.Until(() => root.TilesList.OfType<GedTileViewModel>().Count() == 2);
            var docs = root.TilesList.OfType<GedTileViewModel>().ToList();

            // The first refresh fails on the server's side, the next ones give new tokens.
            var asked = new List<string>();
            int refreshes = 0;
            using var server = Framework.FrameworkApp.Serve((r, b) => !r.Url.AbsolutePath.EndsWith("/refresh") ? (401, "{}")
                : ++refreshes == 1 ? (500, "down") : (200, $"{{\"access_token\":\"a{refreshes}\",\"refresh_token\":\"r{refreshes}\"}}"), asked);
            AppTestHost.SignedInOnlineAt((string)AppTestHost.SettingsJson["DefaultHostApi"]);
            await Assert.ThrowsAsync<SolbeRia.PCL.SDK.Authentication.Exceptions.ServerException>(() => docs[0].OpenCommand.ExecuteAsync());

            var open = docs[1].OpenCommand.ExecuteAsync();
            await AppTestHost.Until(() => open.IsCompleted);
            await open;
            Assert.Equal(new[] { "a.pdf", "refresh", "b.txt", "refresh", "b.txt" }, asked.Select(a => a.Split('/').Last()));
            Assert.Equal($"{Wording.Skeleton.errorResourceRecovery} {Wording.Skeleton.error} : {System.Net.HttpStatusCode.Unauthorized}", SiteData.Alerts.Single());
            Assert.False(docs[1].DocumentDownloaded);
        });

        /// <summary>A site whose folders are only in its older folder list, with no folder document stored: the GED shows them.</summary>
        [Fact]
        public void Ged_ShowsTheFoldersOfTheSitesOlderList() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            // The site as an older sync left it: its folders in its own list.
            JsonConvert.PopulateObject($"{{'ListFolderGed':[{{'Name':'Archives','PathIn':'\\\\','ChantierId':'{d.Site.Id}','IsEnabled':true,'IsRemovable':true}}]}}", d.Site);
            await d.Site.SaveForImport();
            var root = await OpenGedAsync(d);
            Assert.Contains(root.TilesList, t => t.Title == "Archives");
        });

        /// <summary>
        /// A folder whose name extends another's ("Plans", "PlansOld\Sub"): the shorter one neither shows the other's
        /// subfolder nor counts its documents in its size.
        /// </summary>
        [Fact]
        public void Ged_AFolderWhoseNameExtendsAnothersStaysOutOfIt() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            await StoreDocumentsAsync(d, "Plans", "a.pdf");
            await StoreDocumentsAsync(d, "PlansOld\\\\Sub", "b.txt");
            var root = await OpenGedAsync(d);
            var plans = root.TilesList.OfType<FolderTileViewModel>().Single(t => t.Title == "Plans");
            Assert.Equal(3, plans.Model.Size);

            BatMobile.Tests.Minutes.MinutesSpace.Tap("Plans", "row");
            await AppTestHost.Until(() => SiteData.CurrentPage is GedPage p && p.ViewModel != root);
            var folder = (GedViewModel)((GedPage)SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !folder.IsLoading && folder.TilesList.Any());
            Assert.Equal(new[] { "a.pdf" }, folder.TilesList.Select(t => t.Title));
        });

        /// <summary>Stores in the site's folder <paramref name="folder"/> ("" for its root) a document of 3 bytes for each name.</summary>
        /// <summary>
        /// Signs in a new administrator (id) whose store holds the document and last synchronized its site before 14.0.0.
        /// </summary>
        private static async Task SignInWithADocumentSyncedBefore14Async(string id, MyBaseDoc doc)
        {
            var user = JsonConvert.DeserializeObject<BatMobile.Skeleton.Users.UserDto>($"{{'id':'{id}','username':'{id}','userKey':'{id}','enabled':true,'typeBySpace':{{'space':{(int)BatMobile.Skeleton.Users.ApplicationStatus.Administrator}}}}}");
            var space = new BatMobile.Skeleton.Spaces.SpaceDto { SourceId = "space", Organization = new BatMobile.Skeleton.Spaces.OrganizationDto { Id = "org" } };
            await AppTestHost.SignInAsync(user, space, async () =>
            {
                var states = await BatMobile.Skeleton.Synchronization.SerializedSiteStates.GetInstanceAsync();
                states.SetLastSynchroVersion("site" + id, "13.2.0");
                await states.SaveForImport();
                await doc.SaveForImport();
            });
        }

        private static async Task StoreDocumentsAsync(SiteData d, string folder, params string[] names)
        {
            foreach (var name in names)
            {
                await JsonConvert.DeserializeObject<MyBaseDoc>($"{{'_id':'{name}','AttachmentName':'{name}','RelativePath':'\\\\{folder}','ancestorId':'{d.Site.Id}',"
                    + $"'_attachments':{{'{name}':{{'content_type':'text/plain','revpos':1,'length':3}}}}}}").SaveForImport();
            }
        }

        /// <summary>The site's GED, opened by its module's tile on the site's home, once its tiles show.</summary>
        private static async Task<GedViewModel> OpenGedAsync(SiteData d)
        {
            await new BatMobile.Site.SiteTileViewModel(d.Site).OpenSiteAsync();
            var home = (MultiModulesViewModel)((MultiModulesPage)SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !home.IsLoading);

            await ((ApplicationModuleTileViewModel)home.Modules.Single(m => m.Model.Module == ApplicationModule.GED)).OpenCommand.ExecuteAsync();
            var root = (GedViewModel)Assert.IsType<GedPage>(SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !root.IsLoading && root.TilesList.Any());
            return root;
        }
    }
}
