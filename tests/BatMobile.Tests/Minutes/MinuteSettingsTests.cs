/*
 * Tests the minute settings page. The user edits its tabs, then goes back or cancels, and the
 * tests check what reaches the stored minute, its customization and the sync records. The tests
 * open the settings from the menu that MinuteMenuTests.OpenMinuteAsync reaches, wait for each
 * tab's lists, and drive the tab view models' commands. NameAsync answers the naming popup of a
 * create or rename command. The serialization cache is flushed before the stored documents are
 * read again.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Controls.TabbedView;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Site.CompteRendu.Views.MinuteMenu;
using BatMobile.Site.CompteRendu.Views.Sections;
using BatMobile.Site.CompteRendu.Views.Settings;
using BatMobile.Site.CompteRendu.Views.Settings.Tabs.General;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Xunit;

namespace BatMobile.Tests.Minutes
{
    public class MinuteSettingsTests : SignedInTests
    {
        /// <summary>Names a sub-section in the popup the general tab opens, as the user does.</summary>
        private static async Task NameAsync(Task editing, string name)
        {
            // The caller has already started the command that opens this popup, and passes its
            // unfinished task as editing.
            var popup = await MinutesSpace.PopupAsync<MinuteGeneralSectionEditionPopup>();
            var vm = (MinuteGeneralSectionEditionPopupViewModel)popup.BindingContext;
            vm.Name = name;
            // The popup itself is passed to the validate command as its parameter.
            await vm.ValidateCommand.ExecuteAsync(popup);
            // The test waits for the caller's command to finish after the popup has validated.
            await MinutesSpace.Within(editing);
        }

        /// <summary>
        /// In the settings page the user adds a general sub-section, renames one, hides one, deletes one, hides the
        /// attachments section and picks a border colour, a delay mode and a penalty: going back saves them all (the
        /// sync records too, read from the database) and the menu no longer lists the hidden section.
        /// </summary>
        [Fact]
        public void EditEachTab_ThenGoBack_SavesTheSettings() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            var general = await minute.GetGeneralNotesAsync();
            // The Old sub-section is saved before the settings open, so that deleting it produces
            // a recorded removal.
            general.SubSections.Add(new MinuteSubSectionWithElements("Old", "Old"));
            await general.SaveForImport();
            await menu.OpenSettingsCommand.ExecuteAsync();
            var page = (MinuteSettingsPage)AppViewModel.Instance.Nav.CurrentPage;
            var settings = (MinuteSettingsViewModel)page.ViewModel;
            var customizing = settings.MinuteCustomizingSettingsViewModel;
            // The customization lists load asynchronously, so the test waits for the penalties
            // before using any tab.
            await AppTestHost.Until(() => customizing.PenaltiesSettingsList.Any());
            // The general tab first, tapped on screen: it shows the sub-sections without the sections tab opened before.
            MinutesSpace.Tap(Wording.Minutes.generalSettings.ToUpper());
            var generalTab = settings.MinuteGeneralSettingsViewModel;
            await AppTestHost.Until(() => MinutesSpace.Shows(Wording.Minutes.progressSubsection));
            // Tabs are switched through the named TabbedView elements: first to sections to hide
            // attachments, then back to general.
            var tabs = (TabbedView)page.FindByName("tabbedView");
            tabs.CurrentTab = (TabbedPageItem)page.FindByName("sectionsView");
            var sectionsTab = settings.MinuteSectionsSettingsViewModel;
            await AppTestHost.Until(() => sectionsTab.Sections.Any());
            sectionsTab.SwitchVisibilityCommand.Execute(sectionsTab.Sections.Single(s => s.Section is AttachmentsNotes));
            tabs.CurrentTab = (TabbedPageItem)page.FindByName("generalView");
            await AppTestHost.Until(() => generalTab.SubSections.Any());
            // Sub finds a sub-section by id. Single throws if none or more than one matches.
            MinuteSubSectionViewModel Sub(string id) => generalTab.SubSections.Single(s => s.SubSection.Id == id);

            await NameAsync(generalTab.CreateSousSectionCommmand.ExecuteAsync(), "Meeting");
            await NameAsync(generalTab.EditSectionCommand.ExecuteAsync(Sub("TceSubSection")), "Finishes");
            generalTab.SwitchVisibilityCommand.Execute(Sub("ShsSubSection"));
            await MinutesSpace.Within(generalTab.DeleteSectionCommmand.ExecuteAsync(Sub("Old")));
            // The colour at index 2 is picked. Its stored hex value is asserted below.
            customizing.SelectBorderColorCommand.Execute(customizing.NewElementsBackgroundColorsList[2]);
            customizing.SelectDelayModeCommand.Execute(customizing.DelayModesList.Last());
            // The expected penalty is the opposite of the current selection, because the next line
            // toggles it.
            bool penalty = !customizing.PenaltiesSettingsList[0].IsSelected;
            customizing.PenaltiesSettingsList[0].SwitchSelectionCommand.Execute(customizing.PenaltiesSettingsList[0]);
            Assert.True(settings.HasChanged);
            // Going back saves everything changed on all tabs, as HasChanged announced.
            await MinutesSpace.Within(settings.NavigateBackAsync());

            string added = generalTab.SubSections.Last().SubSection.Id;
            // The cache is flushed so that the sub-sections below are read from the database.
            SerializationCache.Instance.Flush();
            general = await minute.GetGeneralNotesAsync();
            // The expected list keeps the built-in order without Old, with Shs hidden and the new
            // sub-section last.
            Assert.Equal(new[] { "PhotosSubSection:True", "TceSubSection:True", "ShsSubSection:False", "PpspsSubSection:True", "WeatherSubSection:True", "ProgressSubSection:True", added + ":True" },
                general.SubSections.Select(s => $"{s.Id}:{s.IsVisible}"));
            // The first sub-section has no name, Tce is renamed, and index 6 is the added one.
            Assert.Equal((null, "Finishes", "Meeting"), (general.SubSections[0].Name, general.SubSections[1].Name, general.SubSections[6].Name));
            // This loads the sync record for the general section, which lists the local additions,
            // removals and edits.
            var dto = await MinutesAccessor.GetOrCreateMinuteSectionDtoForSectionAsync(minute.Id, general.Id, null, true);
            Assert.Equal(new[] { added }, dto.LocalAddedSubSections);
            Assert.Equal("Old", dto.LocalRemovedSubSections.Single().Id);
            MinuteSubSectionContentDto Sent(string id) => dto.EditedSubSections.Single(s => s.Id == id);
            Assert.Equal(("Finishes", false, "Meeting"), (Sent("TceSubSection").Name, Sent("ShsSubSection").IsVisible, Sent(added).Name));
            var customization = await MinutesAccessor.GetMinuteCustomizationAsync(minute.Id);
            Assert.Equal(("#FFFBEDD3", customizing.DelayModesList.Last().DelayMode, penalty),
                (customization.NewElementsBackgroundColor, customization.DelayMode, customization.RolesCompaniesPenalties));
            // The attachments section is hidden in storage, and once the menu reloads it no longer
            // lists that section.
            Assert.False((await minute.GetAttachmentsNotesAsync()).IsVisible);
            await AppTestHost.Until(() => AppViewModel.Instance.Nav.CurrentPage is MinuteMenuPage && !menu.IsLoading);
            Assert.DoesNotContain(menu.Sections, s => s.Section is AttachmentsNotes);
        });

        /// <summary>
        /// Rule: a general sub-section added and then deleted before going back is not sent to the server as added
        /// (nor moved) after its removal.
        /// </summary>
        [Fact]
        public void SubSectionAddedThenDeleted_IsNotSentAsAdded() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            await menu.OpenSettingsCommand.ExecuteAsync();
            var settings = (MinuteSettingsViewModel)((MinuteSettingsPage)AppViewModel.Instance.Nav.CurrentPage).ViewModel;
            MinutesSpace.Tap(Wording.Minutes.generalSettings.ToUpper());
            var generalTab = settings.MinuteGeneralSettingsViewModel;
            await AppTestHost.Until(() => generalTab.SubSections.Any());

            await NameAsync(generalTab.CreateSousSectionCommmand.ExecuteAsync(), "Meeting");
            var added = generalTab.SubSections.Last();
            // The sub-section created just before is deleted while the settings page is still
            // open.
            await MinutesSpace.Within(generalTab.DeleteSectionCommmand.ExecuteAsync(added));
            await MinutesSpace.Within(settings.NavigateBackAsync());

            SerializationCache.Instance.Flush();
            var dto = await MinutesAccessor.GetOrCreateMinuteSectionDtoForSectionAsync(minute.Id, (await minute.GetGeneralNotesAsync()).Id, null, true);
            // The structure may hold a remove action for the added id, but no other action.
            Assert.DoesNotContain(dto.EditedStructure, s => s.Id == added.SubSection.Id && s.Action != SectionStructureActions.Remove);
        });

        /// <summary>
        /// Rule: cancelling with changes asks first; once confirmed the page closes and nothing is saved (the edited
        /// copy stays in the serialization cache, see the report: the stored document is read).
        /// </summary>
        [Fact]
        public void Cancel_AfterConfirmation_LeavesWithoutSaving() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            await menu.OpenSettingsCommand.ExecuteAsync();
            var settings = (MinuteSettingsViewModel)((MinuteSettingsPage)AppViewModel.Instance.Nav.CurrentPage).ViewModel;
            var customizing = settings.MinuteCustomizingSettingsViewModel;
            await AppTestHost.Until(() => customizing.PenaltiesSettingsList.Any());
            // A single colour change gives the page unsaved changes, so cancelling has to ask.
            customizing.SelectBorderColorCommand.Execute(customizing.NewElementsBackgroundColorsList[2]);

            // The confirmation question must appear among AppTestHost.Alerts, and the app must
            // return to the menu page.
            await MinutesSpace.Within(settings.CancelCommand.ExecuteAsync());

            Assert.Contains(AppTestHost.Alerts, a => a.Message == Wording.Skeleton.cancelNavFormCancelModif);
            Assert.IsType<MinuteMenuPage>(AppViewModel.Instance.Nav.CurrentPage);
            // The cache is flushed so that the stored customization is read. It must be missing or
            // have no colour.
            SerializationCache.Instance.Flush();
            Assert.Null((await MinutesAccessor.GetMinuteCustomizationAsync(minute.Id))?.NewElementsBackgroundColor);
        });
    }
}
