/*
 * Drives a subcontractor through correcting a reserve raised against his company, then checks what
 * was stored. The site is created with subcontractor status, and the user's company for the
 * current space is set before the reserve is stored as an import. The test then walks the screens:
 * the section's list, the reserve's subcontractor form, the popup observation editor, and
 * validation. Each tap navigates asynchronously, so every step waits with AppTestHost.Until before
 * acting. At the end it reads the reserve back from storage to check its state, comment and action
 * flag.
 */
using System.Linq;
using BatMobile.CouchDB.Document;
using BatMobile.Host.Platform;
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
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class SubcontractorReserveTests : SignedInTests
    {
        /// <summary>
        /// Read afresh on each access, so every wait below sees whichever page is on top of the
        /// app's navigation at that moment.
        /// </summary>
        private static Xamarin.Forms.Page CurrentPage => AppViewModel.Instance.Nav.CurrentPage;

        [Fact]
        public void Subcontractor_CorrectsHisReserve_SavesHisObservationsAndSuggestsASync() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync(ApplicationStatus.Subcontractor);
            // His company in this space, and a reserve raised against it, as the sync leaves them.
            ApplicationServices.Session.CurrentUser.EntrepriseBySpace = new() { [ApplicationServices.Session.Space.SourceId] = "ent" };
            // Created through the OPR access service for the site and its plan; the final read
            // back as ReserveOprModel relies on that type.
            var reserve = await new OprReserveAccessService(new ModuleContext()).CreateTypedReserveAsync(s.Site, s.Plan.Id);
            reserve.EntrepriseId = "ent";
            reserve.AddFirstHistoElements();
            // The first history entries and a save as import give the reserve a stored starting
            // point. The assertion at the end then expects ActionFlag.ToUpdate after validation.
            await reserve.SaveForImport();

            // Site tile, section, list, then his reserve's row.
            var list = await s.OpenListAsync();
            // Exactly one displayed reserve means the list has loaded, so the chevron tap below
            // has a row to land on.
            await AppTestHost.Until(() => list.DisplayedReserves.Count == 1);
            ReserveSite.Tap("<f054>", "tap"); // the row's chevron
            await AppTestHost.Until(() => CurrentPage is ReserveFormPageSubcontractor);
            var page = (ReserveFormPageSubcontractor)CurrentPage;
            // The page's ViewModel is the subcontractor form, and its DescriptionVM is the
            // subcontractor edition model that holds the correct command.
            var st = (ReserveEditionSubcontractorViewModel)((SubcontractorReserveFormViewModel)page.ViewModel).DescriptionVM;
            // Waiting on CanExecute keeps the button tap from arriving while the command is still
            // disabled.
            await AppTestHost.Until(() => st.CorrectCommand.CanExecute(null));

            // "Corrected", his observations in the editor, its close button, then the form's validate item.
            ReserveSite.Tap(Wording.Business.reservCorrection, "button");
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<SubcontractorInfosEditor>().Any());
            // The editor lives on the popup stack, not in navigation, so it is found there. The
            // instance is kept so the wait below checks that this exact editor has closed.
            var editor = PopupNavigation.Instance.PopupStack.OfType<SubcontractorInfosEditor>().Single();
            // The first entry line on the host screen is the editor's field, and its number tells
            // Type where the text goes.
            HostScreen.Type(HostScreen.Lines().First(l => l.Kind == "entry").Number, "Repris");
            ReserveSite.Tap(Wording.Skeleton.closeButton, "button");
            await AppTestHost.Until(() => !PopupNavigation.Instance.PopupStack.Contains(editor));
            ReserveSite.Tap(Wording.Skeleton.validate, "tool");
            await AppTestHost.Until(() => CurrentPage is ReservesListPage);

            // After validation the list page must also show a notification popup, matched by the
            // sync suggestion's text.
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<NotificationPopup>().Any(n => n.Notification.Text == Wording.Skeleton.subcontractorSynchroSuggestion));
            var saved = await ReserveSite.StoredAsync<ReserveOprModel>(reserve.Id);
            // Checks the persisted copy, not the in-memory one: the state as an int equal to
            // Corrected, the typed observation, and the ToUpdate flag, compared as one tuple.
            Assert.Equal(((int)ReserveState.Corrected, "Repris", ActionFlag.ToUpdate), (saved.State, saved.SousTraitantCommentaire, saved.ActionFlag));
        });
    }
}
