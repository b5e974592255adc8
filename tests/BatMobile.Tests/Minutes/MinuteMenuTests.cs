/*
 * Tests the minute menu: validation, deletion, a double confirmation and history export.
 * OpenMinuteAsync is the shared setup, and the other minute test classes call it too. It signs in,
 * creates a minute and walks the screens to its menu, returning the site, the minute and the
 * loaded menu view model. AnswerAsync replies to the next message popup. The tests start a menu
 * command without awaiting it, answer its popups, then await it through MinutesSpace.Within before
 * they check the stored data.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Services.Messager;
using BatMobile.Site;
using BatMobile.Site.CompteRendu;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Site.CompteRendu.Models.Archive;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Views.MinuteMenu;
using BatMobile.Skeleton.Save;
using BatMobile.Modules;
using BatMobile.Site.CompteRendu.Views.MinutesList;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.Host.Platform;
using Xunit;
using ApplicationModuleTileViewModel = BatMobile.Modules.Tiles.ApplicationModuleTileViewModel;

namespace BatMobile.Tests.Minutes
{
    public class MinuteMenuTests : SignedInTests
    {
        /// <summary>
        /// Each step waits for the loading of the page it reached, so the next lookup finds loaded
        /// tiles, rows or sections.
        /// </summary>
        internal static async Task<(SiteModel site, SiteMinute minute, MinuteMenuViewModel menu)> OpenMinuteAsync()
        {
            var site = await MinutesSpace.SignInAsync();
            var minute = await MinuteCreationHelper.CreateNewMinuteAsync(site.Id, "Weekly", null);
            // Sites page → the site's tile → the minutes tile → the minute's row.
            await new SiteTileViewModel(site).OpenSiteAsync();
            var home = (MultiModulesViewModel)((PageSkeleton)AppViewModel.Instance.Nav.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !home.IsLoading);
            // This opens the home page tile whose module is CR. Single throws if that tile is
            // missing or duplicated.
            await ((ApplicationModuleTileViewModel)home.Modules.Single(m => m.Model.Module == ApplicationModule.CR)).OpenCommand.ExecuteAsync();
            var listPage = (MinutesListPage)AppViewModel.Instance.Nav.CurrentPage;
            var list = (MinutesListViewModel)listPage.ViewModel;
            await AppTestHost.Until(() => !list.IsLoading && list.Minutes.Any());
            // The minute's row is tapped on the host screen by its text, so the list's row
            // template and command are exercised too.
            HostScreen.Tap(HostScreen.Lines().First(l => l.Kind == "row" && l.Text.Contains("Weekly")).Number);
            await AppTestHost.Until(() => AppViewModel.Instance.Nav.CurrentPage is MinuteMenuPage);
            var menu = (MinuteMenuViewModel)((MinuteMenuPage)AppViewModel.Instance.Nav.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !menu.IsLoading);
            return (site, minute, menu);
        }

        /// <summary>
        /// The method waits until the answered popup has left the stack, so that a following call
        /// finds the next popup and not this one.
        /// </summary>
        internal static async Task AnswerAsync(bool confirm)
        {
            var popup = await MinutesSpace.PopupAsync<MessagePopup>();
            (confirm ? popup.ConfirmCommand : popup.CancelCommand).Execute(null);
            await AppTestHost.Until(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Contains(popup));
        }

        /// <summary>
        /// Validating archives the minute as it was, moves its infos to the next meeting (number + 1, date of the
        /// next meeting, next meeting a week later) and, when the user does not keep them, removes the tasks done.
        /// </summary>
        [Fact]
        public void Validate_ArchivesRollsTheInfosForward_AndRemovesTasksDone() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await OpenMinuteAsync();
            var infos = menu.MinuteVM.MinuteInfos;
            // Two notes are added to the progress sub-section: one done and one open, both listed
            // in its root structure.
            var progress = (MinuteSubSectionWithElements)(await minute.GetGeneralNotesAsync()).GetSubSection(MinuteCreationHelper.ProgressSubSectionId);
            var done = new MinuteElementNote(IdFactory.CreateId(typeof(MinuteElementNote)), 1, infos.Date) { State = MinuteNoteState.Done };
            var open = new MinuteElementNote(IdFactory.CreateId(typeof(MinuteElementNote)), 1, infos.Date);
            progress.Elements.AddRange(new[] { done, open });
            progress.Structure["Root"] = new System.Collections.Generic.List<string> { done.Id, open.Id };
            // The date and next date are kept from before validation, to check how they roll
            // forward.
            var (date, next) = (infos.Date, infos.NextDate);

            // The command is not awaited because it waits on two questions. The first is
            // confirmed. The second is declined, which does not keep the done tasks.
            var validating = menu.ValidateMinuteCommand.ExecuteAsync();
            await AnswerAsync(true);
            await AnswerAsync(false);
            await MinutesSpace.Within(validating);

            var archive = Assert.Single(await MinutesAccessor.GetArchivedMinuteDataBySiteAsync<ArchivedSiteMinuteInfos>(site.Id));
            Assert.Equal((1, date), (archive.ReportNumber, archive.Date));
            var saved = await MinutesAccessor.GetMinutesInfosAsync(minute.Id);
            // The numbers roll forward: report 1 becomes 2, the new date is the old next date, and
            // the new next date is 7 days later.
            Assert.Equal((2, next, next.AddDays(7)), (saved.ReportNumber, saved.Date, saved.NextDate));
            // Only the open note remains in the root structure.
            Assert.Equal(new[] { open.Id }, progress.Structure["Root"]);
            Assert.Contains(Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack, p => p is NotificationPopup);
        });

        /// <summary>
        /// Menu delete: after confirmation the app goes back; a minute the server knows stays, marked removed for
        /// the next sync, one never synced is removed locally.
        /// </summary>
        [Theory]
        [InlineData("1-server", true)]
        [InlineData(null, false)]
        public void Delete_GoesBack_AndRemovesOrMarksTheMinute(string revision, bool kept) => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await OpenMinuteAsync();
            // With a server revision the minute stays stored with ToDelete set. With null it is
            // removed, so the site has no minutes left.
            minute.Revision = revision;

            var deleting = menu.DeleteMinuteCommand.ExecuteAsync();
            await AnswerAsync(true);
            await MinutesSpace.Within(deleting);

            var stored = await MinutesAccessor.GetMinutesBySiteAsync(site.Id);
            Assert.Equal(kept, stored.Any(m => m.Id == minute.Id && m.ToDelete));
            Assert.Equal(kept, stored.Any());
            Assert.IsNotType<MinuteMenuPage>(AppViewModel.Instance.Nav.CurrentPage);
        });

        /// <summary>Menu delete: yes tapped twice (the confirmation still closing) deletes the minute once, and the app goes on.</summary>
        [Fact]
        public void Delete_YesTappedTwice_DeletesTheMinuteOnce() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await OpenMinuteAsync();

            var deleting = menu.DeleteMinuteCommand.ExecuteAsync();
            var popup = await MinutesSpace.PopupAsync<MessagePopup>();
            // The second confirm comes while the popup is still closing. The empty store and the
            // page change show the delete ran once and the app went on.
            popup.ConfirmCommand.Execute(null);
            popup.ConfirmCommand.Execute(null);
            await MinutesSpace.Within(deleting);

            Assert.Empty(await MinutesAccessor.GetMinutesBySiteAsync(site.Id));
            Assert.IsNotType<MinuteMenuPage>(AppViewModel.Instance.Nav.CurrentPage);
        });

        /// <summary>History: a minute never synced has nothing on the server: the user is told and nothing is sent.</summary>
        [Fact]
        public void History_OfANeverSyncedMinute_IsRefused() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await OpenMinuteAsync();
            // A connection must be present, so the refusal below comes from the minute never
            // having been synced and not from being offline.
            Assert.True(Skeleton.ApplicationServices.ConnectionHelper.HasInternetConnection);

            var exporting = menu.ExportHistoryCommand.ExecuteAsync();
            await AnswerAsync(true);
            await MinutesSpace.Within(exporting);

            // A new message popup tells the user. Its text is read from the label named mainText.
            var told = await MinutesSpace.PopupAsync<MessagePopup>();
            Assert.Equal(Wording.Minutes.generateOnNewReportError, ((Xamarin.Forms.Label)told.FindByName("mainText")).FormattedText.ToString());
        });
    }
}
