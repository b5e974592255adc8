using System.Linq;
using BatMobile.CouchDB.Document;
using BatMobile.Modules;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Site;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.FormTabs.Subcontractor;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class SubcontractorReserveTests : SignedInTests
    {
        private static Xamarin.Forms.Page CurrentPage => AppViewModel.Instance.Nav.CurrentPage;

        [Fact]
        public void Subcontractor_CorrectsHisReserve_SavesHisObservationsAndSuggestsASync() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync(ApplicationStatus.Subcontractor);
            // His company in this space, and a reserve raised against it, as the sync leaves them.
            ApplicationServices.Session.CurrentUser.EntrepriseBySpace = new() { [ApplicationServices.Session.Space.SourceId] = "ent" };
            var reserve = await new OprReserveAccessService(new ModuleContext()).CreateTypedReserveAsync(s.Site, s.Plan.Id);
            reserve.EntrepriseId = "ent";
            reserve.AddFirstHistoElements();
            await reserve.SaveForImport();

            await new SiteTileViewModel(s.Site).OpenSiteAsync();
            var section = (ReservesSectionViewModel)((SectionPage)CurrentPage).ViewModel;
            await AppTestHost.Until(() => !section.IsLoading);
            await section.SwitchToElementsCommand.ExecuteAsync();
            var list = (ReservesListViewModel)((ReservesListPage)CurrentPage).ViewModel;
            await AppTestHost.Until(() => list.DisplayedReserves.Count == 1);
            await list.OpenReserveInFormCommand.ExecuteAsync(list.DisplayedReserves.Single());
            var form = (SubcontractorReserveFormViewModel)((ReserveFormPageSubcontractor)CurrentPage).ViewModel;
            var st = (ReserveEditionSubcontractorViewModel)form.DescriptionVM;
            await AppTestHost.Until(() => st.CorrectCommand.CanExecute(null));

            await st.CorrectCommand.ExecuteAsync();
            var editor = PopupNavigation.Instance.PopupStack.OfType<SubcontractorInfosEditor>().Single();
            st.SousTraitantCommentaire = "Repris";
            editor.CloseCommand.Execute(null);
            await AppTestHost.Until(() => !PopupNavigation.Instance.PopupStack.Contains(editor));
            Assert.True(await form.ValidateFormPageAsync(false));

            Assert.IsType<ReservesListPage>(CurrentPage);
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<NotificationPopup>().Any(n => n.Notification.Text == Wording.Skeleton.subcontractorSynchroSuggestion));
            var saved = await ReserveSite.StoredAsync<ReserveOprModel>(reserve.Id);
            Assert.Equal(((int)ReserveState.Corrected, "Repris", ActionFlag.ToUpdate), (saved.State, saved.SousTraitantCommentaire, saved.ActionFlag));
        });
    }
}
