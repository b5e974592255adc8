/*
 * Drives the minutes list the way a user does. Each test signs into a fresh space holding one site
 * through MinutesSpace.SignInAsync. It then either goes from the site's tile to the minutes module
 * or builds the list view model directly. Taps and typing go through MinutesSpace and HostScreen,
 * and AppTestHost.Until polls until the app reaches the expected page or state, so each step waits
 * for the navigation of the one before. Outcomes are checked both in stored data read back through
 * the accessors and in the lines the host screen shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.Site.CompteRendu.Views.MinutesList;
using BatMobile.Skeleton.Users;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Host.Platform;
using BatMobile.Modules;
using BatMobile.Site;
using BatMobile.Site.CompteRendu.Views.MinuteMenu;
using BatMobile.Site.CompteRendu.Views.MinutesList.MinuteCreation;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using Xunit;
using ApplicationModuleTileViewModel = BatMobile.Modules.Tiles.ApplicationModuleTileViewModel;

namespace BatMobile.Tests.Minutes
{
    public class MinutesListTests : SignedInTests
    {
        /// <summary>
        /// In the list's "+" popup the user picks a template and types the name: the minute made is a copy of the
        /// template (its notes under new ids, its customization), the app opens it and the list shows it.
        /// </summary>
        [Fact]
        public void CreateFromTemplate_CopiesTheTemplate_AndTheListShowsIt() => AppTestHost.Run(async () =>
        {
            var site = await MinutesSpace.SignInAsync();
            var chapter = new MinuteSubSectionWithElements("Chapter", "Chapter");
            // The final checks expect the copied note's ReportNumber to be
            // SiteMinuteInfos.DefaultReportNumber, whatever this template note carries.
            var note = new MinuteElementNote("MinuteElementNote_t", 4, DateTime.UtcNow) { Content = "Clean the site" };
            chapter.Elements.Add(note);
            // Structure lists element ids per key, so a faithful copy must rewrite this "Root"
            // list to the copied note's new id; the last assertions check exactly that.
            chapter.Structure["Root"] = new List<string> { note.Id };
            await new GeneralNotesTemplate("GeneralNotesTemplate_t", null, null) { SubSections = { chapter } }.SaveForImport();
            // The minute template reaches its notes only through GeneralNotesTemplateId, so this
            // string must match the id the notes template was saved under.
            var template = new SiteMinuteTemplate("SiteMinuteTemplate_t") { Name = "Weekly", GeneralNotesTemplateId = "GeneralNotesTemplate_t" };
            await template.SaveForImport();
            // The customization template is tied to the minute template by template.Id; the
            // Working delay mode set here is what the created minute's customization must read
            // back.
            await new MinuteCustomizationTemplate("MinuteCustomizationTemplateSiteMinuteTemplate_t", template.Id) { DelayMode = WeekMode.Working }.SaveForImport();
            // Sites page → the site's tile → the minutes tile.
            await new SiteTileViewModel(site).OpenSiteAsync();
            // Modules is read only after IsLoading turns false, so the lookup sees the loaded
            // tiles; Single throws if the CR tile is missing or repeated.
            var home = (MultiModulesViewModel)((PageSkeleton)AppViewModel.Instance.Nav.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !home.IsLoading);
            await ((ApplicationModuleTileViewModel)home.Modules.Single(m => m.Model.Module == ApplicationModule.CR)).OpenCommand.ExecuteAsync();
            var list = (MinutesListViewModel)((MinutesListPage)AppViewModel.Instance.Nav.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !list.IsLoading);
            // SignInAsync defaults to Administrator, which gives edit rights; without them the
            // create command is disabled, as the last test shows.
            Assert.True(list.CanProfileEdit);

            MinutesSpace.Tap("<f067>");
            await MinutesSpace.PopupAsync<MinuteCreationEditionPopup>();
            // After the popup opens, these taps choose the "Weekly" template row before the name
            // is typed.
            MinutesSpace.Tap("<f078>");
            MinutesSpace.Tap("Weekly", "row");
            HostScreen.Type(HostScreen.Find("", "entry"), "Site meeting");
            // Typing the name is the last step; reaching MinuteMenuPage is taken as the sign that
            // the minute was created and opened.
            await AppTestHost.Until(() => AppViewModel.Instance.Nav.CurrentPage is MinuteMenuPage);

            // The site was just created with no minutes, so Single both finds the new one and
            // fails if creation produced none or several.
            var minute = (await MinutesAccessor.GetMinutesBySiteAsync(site.Id)).Single();
            var copied = (MinuteSubSectionWithElements)(await minute.GetGeneralNotesAsync()).SubSections.Single();
            var copiedNote = Assert.IsType<MinuteElementNote>(copied.Elements.Single());
            Assert.Equal(("Site meeting", template.Id, "Clean the site", SiteMinuteInfos.DefaultReportNumber), (minute.Name, minute.SiteMinuteTemplateId, copiedNote.Content, copiedNote.ReportNumber));
            // A different id shows the note was copied rather than shared with the template.
            Assert.NotEqual(note.Id, copiedNote.Id);
            Assert.Equal(new[] { copiedNote.Id }, copied.Structure["Root"]);
            Assert.Equal(WeekMode.Working, (await minute.GetMinuteCustomizationAsync()).DelayMode);
            // Going back reloads the list, so the name is polled for rather than checked once.
            HostScreen.Back();
            await AppTestHost.Until(() => MinutesSpace.Shows("Site meeting"));
        });

        /// <summary>
        /// Rule: a minute made after the user sorted the list by name takes its place in that sort, not in the
        /// default date sort.
        /// </summary>
        [Fact]
        public void ListSortedByName_StaysSortedByNameAfterACreation() => AppTestHost.Run(async () =>
        {
            var site = await MinutesSpace.SignInAsync();
            var older = await (await MinuteCreationHelper.CreateNewMinuteAsync(site.Id, "Alpha", null)).GetSiteMinuteInfosAsync();
            // Dating Alpha a week back gives the two minutes different dates, so the date sort and
            // the name sort can order them differently.
            older.Date = older.Date.AddDays(-7);
            await older.Save();
            await new SiteTileViewModel(site).OpenSiteAsync();
            var home = (MultiModulesViewModel)((PageSkeleton)AppViewModel.Instance.Nav.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !home.IsLoading);
            await ((ApplicationModuleTileViewModel)home.Modules.Single(m => m.Model.Module == ApplicationModule.CR)).OpenCommand.ExecuteAsync();
            await AppTestHost.Until(() => MinutesSpace.Shows("Alpha"));

            MinutesSpace.Tap("sortBy");
            // Waiting for the "creationDate" option means the sort chooser is open before "name"
            // is tapped.
            await AppTestHost.Until(() => MinutesSpace.Shows("creationDate"));
            MinutesSpace.Tap("name", "row");
            // The create line reappearing shows the chooser has closed and the list is back.
            await AppTestHost.Until(() => MinutesSpace.Shows("<f067>"));
            MinutesSpace.Tap("<f067>");
            await MinutesSpace.PopupAsync<MinuteCreationEditionPopup>();
            HostScreen.Type(HostScreen.Find("", "entry"), "Zeta");
            await AppTestHost.Until(() => AppViewModel.Instance.Nav.CurrentPage is MinuteMenuPage);
            HostScreen.Back();
            await AppTestHost.Until(() => MinutesSpace.Shows("Zeta"));
            // Each row's text is split on " | " and its second field taken as the minute's name;
            // for example a row "x | Alpha" yields "Alpha". Alpha before Zeta is the name order.
            Assert.Equal(new[] { "Alpha", "Zeta" }, HostScreen.Lines().Where(l => l.Kind == "row").Select(l => l.Text.Split(" | ")[1]));
        });

        /// <summary>Rule: edit rights come from the profile; a user not assigned to the site may not create or delete.</summary>
        [Fact]
        public void UnassignedUser_MayNotCreateOrDelete() => AppTestHost.Run(async () =>
        {
            // The view model is built directly, with no navigation, for a user whose status in the
            // space is User.
            var list = new MinutesListViewModel(await MinutesSpace.SignInAsync(ApplicationStatus.User));
            // Within fails the test with a TimeoutException if InitAsync takes more than five
            // seconds.
            await MinutesSpace.Within(list.InitAsync());
            Assert.False(list.CanProfileEdit);
            Assert.False(list.CreateCRCommand.CanExecute(null));
            // The new site has no minutes, so the list is empty.
            Assert.True(list.IsEmpty);
        });
    }
}
