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
using Xunit;

namespace BatMobile.Tests.Minutes
{
    public class MinutesListTests : SignedInTests
    {
        /// <summary>
        /// H1. The "+" popup (a TemplatedPopupPage) can't be built here (see the report), so the minute is created by
        /// the helper the list calls with the popup's answer; then the list shows it.
        /// </summary>
        [Fact]
        public void CreateFromTemplate_CopiesTheTemplate_AndTheListShowsIt() => AppTestHost.Run(async () =>
        {
            var site = await MinutesSpace.SignInAsync();
            var chapter = new MinuteSubSectionWithElements("Chapter", "Chapter");
            var note = new MinuteElementNote("MinuteElementNote_t", 4, DateTime.UtcNow) { Content = "Clean the site" };
            chapter.Elements.Add(note);
            chapter.Structure["Root"] = new List<string> { note.Id };
            await new GeneralNotesTemplate("GeneralNotesTemplate_t", null, null) { SubSections = { chapter } }.SaveForImport();
            var template = new SiteMinuteTemplate("SiteMinuteTemplate_t") { Name = "Weekly", GeneralNotesTemplateId = "GeneralNotesTemplate_t" };
            await new MinuteCustomizationTemplate("MinuteCustomizationTemplateSiteMinuteTemplate_t", template.Id) { DelayMode = WeekMode.Working }.SaveForImport();

            var creation = MinuteCreationHelper.CreateNewMinuteAsync(site.Id, "Weekly", template);
            await MinutesSpace.Within(creation);
            var minute = await creation;

            var copied = (MinuteSubSectionWithElements)(await minute.GetGeneralNotesAsync()).SubSections.Single();
            var copiedNote = Assert.IsType<MinuteElementNote>(copied.Elements.Single());
            Assert.Equal(("Clean the site", SiteMinuteInfos.DefaultReportNumber), (copiedNote.Content, copiedNote.ReportNumber));
            Assert.NotEqual(note.Id, copiedNote.Id);
            Assert.Equal(new[] { copiedNote.Id }, copied.Structure["Root"]);
            Assert.Equal(WeekMode.Working, (await minute.GetMinuteCustomizationAsync()).DelayMode);

            var list = new MinutesListViewModel(site);
            await AppViewModel.Instance.NavigateAsync(new MinutesListPage(list));
            await AppTestHost.Until(() => !list.IsLoading);
            Assert.True(list.CanProfileEdit);
            var item = Assert.Single(list.Minutes);
            Assert.Equal(("Weekly", template.Id), (item.Name, item.SiteMinute.SiteMinuteTemplateId));

        });

        /// <summary>H1 rule: edit rights come from the profile; a user not assigned to the site may not create or delete.</summary>
        [Fact]
        public void UnassignedUser_MayNotCreateOrDelete() => AppTestHost.Run(async () =>
        {
            var list = new MinutesListViewModel(await MinutesSpace.SignInAsync(ApplicationStatus.User));
            await MinutesSpace.Within(list.InitAsync());
            Assert.False(list.CanProfileEdit);
            Assert.False(list.CreateCRCommand.CanExecute(null));
            Assert.True(list.IsEmpty);
        });
    }
}
