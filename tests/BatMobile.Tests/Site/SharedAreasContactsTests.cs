using System.Linq;
using System.Net.Http;
using BatMobile.Site.Clients;
using BatMobile.Site.Clients.SharedAreas;
using Rg.Plugins.Popup.Services;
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
            var vm = Assert.IsType<SharedAreasContactsViewModel>(Assert.IsType<SharedAreasContactsPage>(SiteData.CurrentPage).ViewModel);
            await AppTestHost.Until(() => !vm.IsLoading && vm.IsEditable);
            var adding = vm.CoOwnershipBoardMembersVM.AddClientCommand.ExecuteAsync();
            var popup = (ClientEditionPopup)PopupNavigation.Instance.PopupStack.Single();
            popup.Nom = "Lee";
            popup.Prenom = "Ann";
            popup.ValidateCommand.Execute(null);
            await adding;
            Assert.True(vm.HasChanged);
            await vm.GoBackCommand.ExecuteAsync();

            Assert.Same(section, ((BatMobile.Site.Decoupage.View.SectionPage)SiteData.CurrentPage).ViewModel);
            var saved = await d.Site.GetSharedAreasContactsAsync();
            Assert.Equal("Lee", saved.CoOwnershipBoardMembers.Single().Nom);
            var queued = (await saved.GetSharedAreasContactsChangesAsync()).CoOwnershipBoardMembersChanges.Single();
            Assert.Equal(("Lee", HttpMethod.Put), (queued.Key.Nom, queued.Value));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        });
    }
}
