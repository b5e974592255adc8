/*
 * Drives the app's sites page through the test host's screen. Each test signs in a user and stores
 * sites, groups, affectations or documents as a sync would leave them. It then taps, searches or
 * waits on what the screen shows. Tests that start from SiteData get one site named "Site A". The
 * group test signs its user in itself, so it can shape the sites structure inside the sign-in.
 */
using System.Collections.Generic;
using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.Host.Platform;
using BatMobile.Modules;
using BatMobile.Site.Affectations;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Users;
using BatMobile.Structure.Models;
using BatMobile.Site.GED.Docs;
using BatMobile.Site.GED.Views;
using Newtonsoft.Json;
using Xunit;

namespace BatMobile.Tests.Site
{
    public class SitesPageTilesTests : SignedInTests
    {
        /// <summary>
        /// Matches by substring over every line HostScreen currently lists, so the check passes
        /// when any line holds the text, whatever else that line carries.
        /// </summary>
        private static bool Shows(string text) => HostScreen.Lines().Any(l => l.Text.Contains(text));

        [Fact]
        public void SitesPage_ShowsTheSiteAndFavouriteTiles_ATileOpensTheSite_TheDocumentsPageShowsFoldersAndFiles() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            // Both files share the \Plans relative path and have the site as ancestor, which is
            // why the GED page later shows a Plans folder holding a.pdf and b.txt.
            foreach (var name in new[] { "a.pdf", "b.txt" })
            {
                await JsonConvert.DeserializeObject<MyBaseDoc>($"{{'_id':'{name}','AttachmentName':'{name}','RelativePath':'\\\\Plans','ancestorId':'{d.Site.Id}',"
                    + $"'_attachments':{{'{name}':{{'content_type':'text/plain','revpos':1,'length':3}}}}}}").SaveForImport();
            }
            // The site's tile: its star makes it a favourite, which the favourites tab shows.
            Assert.True(Shows("Site A"));
            // The tile's button is found by that text and the favourites tab by its upper-cased
            // label; Until then waits for the tile to appear there.
            HostScreen.Tap(HostScreen.Find("<f005>", "button"));
            HostScreen.Tap(HostScreen.Find(Wording.Business.myFavorites.ToUpperInvariant()));
            await AppTestHost.Until(() => Shows("Site A"));

            HostScreen.Tap(HostScreen.Find("Site A"));
            // The page type alone is not enough; the wait also needs IsLoading false before the
            // GED module is looked up and tapped.
            await AppTestHost.Until(() => SiteData.CurrentPage is MultiModulesPage home && !home.ViewModel.IsLoading);
            HostScreen.Tap(HostScreen.Find("GED"));
            // Shows("Plans") is part of the wait, so the Plans folder can be tapped as soon as it
            // is listed.
            await AppTestHost.Until(() => SiteData.CurrentPage is GedPage root && !root.ViewModel.IsLoading && Shows("Plans"));
            HostScreen.Tap(HostScreen.Find("Plans"));
            // Once a.pdf appears, the folder's listing is there, so b.txt is checked directly
            // without another wait.
            await AppTestHost.Until(() => Shows("a.pdf"));
            Assert.True(Shows("b.txt"));
        });

        /// <summary>A user who is not an administrator sees a group of sites only when assigned to a site in it.</summary>
        [Fact]
        public void SitesPage_ShowsAUserOnlyTheGroupsWhereASiteIsAssignedToThem() => AppTestHost.Run(async () =>
        {
            string id = System.Guid.NewGuid().ToString("N");
            // Built from JSON so that typeBySpace maps the space's id to the User status, the same
            // shape SiteData.CreateAsync uses.
            var user = JsonConvert.DeserializeObject<UserDto>($"{{'id':'{id}','username':'{id}','userKey':'{id}','enabled':true,'typeBySpace':{{'space':{(int)ApplicationStatus.User}}}}}");
            await AppTestHost.SignInAsync(user, new SpaceDto { SourceId = "space", Organization = new OrganizationDto { Id = "org" } }, async () =>
            {
                var structure = await SiteGroupsAccessor.GetOrCreateSitesStructureAsync();
                // Root is reset to an empty list, so only the two groups added below sit at the
                // top of the structure.
                structure.Structure["Root"] = new List<string>();
                foreach (var (name, assigned) in new[] { ("Group A", true), ("Group B", false) })
                {
                    // name[^1] is the name's last letter: "Group A" gives A, so the group id is
                    // Prefix + "_A" + id and the site id is "siteA" + id.
                    var group = new SiteGroup(SiteGroup.Prefix + "_" + name[^1] + id) { Name = name };
                    var site = new BatMobile.Site.SiteModel("site" + name[^1] + id);
                    site.SiteInfos.Name = "Site of " + name;
                    await group.SaveForImport();
                    await site.SaveForImport();
                    await site.SiteInfos.SaveForImport();
                    await (await site.GetRootZoneAsync()).SaveForImport();
                    // Group A's affectation maps the user id to a profile. For group B the inner
                    // text is empty, giving 'Affectations':{}, so no one is assigned to its site.
                    await JsonConvert.DeserializeObject<AffectationModel>($"{{'_id':'{AffectationModel.GetDocumentId(site.Id)}','chantierId':'{site.Id}',"
                        + $"'Affectations':{{{(assigned ? $"'{id}':'profile'" : "")}}}}}").SaveForImport();
                    // Root lists each group, and each group lists its one site.
                    structure.Structure["Root"].Add(group.Id);
                    structure.Structure[group.Id] = new List<string> { site.Id };
                }
                // The structure is saved once, after both groups are in it.
                await structure.SaveForImport();
            });

            await AppTestHost.Until(() => Shows("Group A"));
            // Group A is waited for first, so the page has loaded before the absence of Group B is
            // checked.
            Assert.False(Shows("Group B"));
        });

        /// <summary>A user who is not an administrator gets on a site the rights of its groups that hold them, not of the others.</summary>
        [Fact]
        public void SiteAffectations_GiveAUserOnlyTheRightsOfTheGroupsThatHoldThem() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync(ApplicationStatus.User);
            // The writer profile holds Chantier_write. The group others, whose only member is
            // someone, gets it on the site; the signed-in user has no direct affectation.
            await new BatMobile.SkeletonImpl.Users.ApplicationProfil("writer") { Rights = { ApplicationRights.Chantier_write } }.SaveForImport();
            await JsonConvert.DeserializeObject<UserGroup>("{'_id':'others','UserIds':['someone']}").SaveForImport();
            var affectations = JsonConvert.DeserializeObject<BatMobile.Site.Models.AffectationModel>(
                $"{{'chantierId':'{d.Site.Id}','Affectations':{{}},'GroupAffectations':{{'others':'writer'}}}}");

            // The check uses the signed-in user's key and must be false, because the right reaches
            // only members of others.
            Assert.False(await affectations.CheckRightAsync(new BatMobile.SkeletonImpl.Users.User { Id = d.User.UserKey }, ApplicationRights.Chantier_write));
        });

        /// <summary>A search typed with a separate accent mark ("a" then a combining acute) keeps the matching site's tile shown.</summary>
        [Fact]
        public void SitesPage_SearchWithASeparateAccentMark_ShowsTheMatchingSite() => AppTestHost.Run(async () =>
        {
            await SiteData.CreateAsync();
            // Sign-in leaves the app on the sites page, so the current page is cast to SitesPage
            // to reach its search view model.
            var vm = (BatMobile.Sites.SitesViewModel)((BatMobile.Sites.SitesPage)SiteData.CurrentPage).ViewModel;

            // Two code points, a plain a and then the combining acute; the test expects "Site A"
            // to stay listed although its name has no accent.
            vm.SearchViewModel.SearchWord = "a\u0301";
            await vm.SearchViewModel.SearchCommand.ExecuteAsync();

            // Until polls rather than checking once, so the tile is still seen if the list
            // refreshes after the command returns.
            await AppTestHost.Until(() => Shows("Site A"));
        });
    }
}
