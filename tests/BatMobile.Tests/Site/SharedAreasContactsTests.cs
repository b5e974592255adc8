/*
 * Drives the shared-areas contacts page as a user would inside AppTestHost. Each test signs in on
 * a fresh site, opens its first section, then opens the contacts page and waits for it to load and
 * become editable. It then adds a contact through ClientEditionPopup by tapping wording labels.
 * One test follows the addition to storage and the sync queue; the other deletes the new row.
 */
using System.Linq;
using System.Net.Http;
using BatMobile.Site.Clients;
using BatMobile.Site.Clients.SharedAreas;
using Rg.Plugins.Popup.Services;
using BatMobile.Tests.Minutes;
using Xunit;

namespace BatMobile.Tests.Site
{
    public class SharedAreasContactsTests : SignedInTests
    {
        [Fact]
        public void SharedAreasContacts_MemberAdded_IsSavedAndQueuedForTheSync() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            var section = await HandoverFileTests.OpenObvobexSectionAsync(d, 0);

            await section.OpenSharedAreasContactsCommand.ExecuteAsync();
            var page = Assert.IsType<SharedAreasContactsPage>(SiteData.CurrentPage);
            var vm = Assert.IsType<SharedAreasContactsViewModel>(page.ViewModel);
            // Waiting for both flags keeps the taps below from running while the page is still
            // loading.
            await AppTestHost.Until(() => !vm.IsLoading && vm.IsEditable);
            MinutesSpace.Tap(BatMobile.Wording.Business.coOwnershipBoardMemberAdd);
            var popup = await MinutesSpace.PopupAsync<ClientEditionPopup>();
            popup.Nom = "Lee";
            popup.Prenom = "Ann";
            MinutesSpace.Tap(BatMobile.Wording.Skeleton.validate);
            // The member's row is shown on the page, the last one without its separator.
            await AppTestHost.Until(() => MinutesSpace.Shows("Lee"));
            Assert.False(MinutesSpace.Views<Xamarin.Forms.BoxView>(page).Single(b => b.StyleId == "cobmSeparator").IsVisible);
            Assert.True(vm.HasChanged);
            // Going back returns to the same section view model and leaves the member stored,
            // which the reads below check.
            await vm.GoBackCommand.ExecuteAsync();

            Assert.Same(section, ((BatMobile.Site.Decoupage.View.SectionPage)SiteData.CurrentPage).ViewModel);
            var saved = await d.Site.GetSharedAreasContactsAsync();
            Assert.Equal("Lee", saved.CoOwnershipBoardMembers.Single().Nom);
            var queued = (await saved.GetSharedAreasContactsChangesAsync()).CoOwnershipBoardMembersChanges.Single();
            // The change is queued keyed by the member, with Put as the method the sync will send.
            Assert.Equal(("Lee", HttpMethod.Put), (queued.Key.Nom, queued.Value));
            // No popup may stay open after validation and going back.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        });

        /// <summary>The project manager client's row edits and deletes it (its commands found through the page's name).</summary>
        [Fact]
        public void SharedAreasContacts_ProjectManagerClientRow_DeletesIt() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            var section = await HandoverFileTests.OpenObvobexSectionAsync(d, 0);
            await section.OpenSharedAreasContactsCommand.ExecuteAsync();
            var vm = Assert.IsType<SharedAreasContactsViewModel>(Assert.IsType<SharedAreasContactsPage>(SiteData.CurrentPage).ViewModel);
            await AppTestHost.Until(() => !vm.IsLoading && vm.IsEditable);
            MinutesSpace.Tap(BatMobile.Wording.Business.projectManagerClientAdd);
            var popup = await MinutesSpace.PopupAsync<ClientEditionPopup>();
            popup.Nom = "Bell";
            popup.Prenom = "Tom";
            MinutesSpace.Tap(BatMobile.Wording.Skeleton.validate);
            await AppTestHost.Until(() => MinutesSpace.Shows("Bell"));

            // Tapping the row's icon with the "tap" gesture deletes the client, so both the shown
            // name and the list entry must go.
            MinutesSpace.Tap("<f2ed>", "tap");
            await AppTestHost.Until(() => !MinutesSpace.Shows("Bell"));
            Assert.Empty(vm.ProjectManagerClientsVM.Clients);
        });
    }
}
