using System.Collections.Concurrent;
using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Site.CompteRendu.Export;
using BatMobile.Site.CompteRendu.Export.Options;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace BatMobile.Tests.Minutes
{
    public class MinuteExportTests : SignedInTests
    {
        /// <summary>
        /// For a synced minute, the report options popup opens; exporting sends the chosen options to the export
        /// service, keeps the pipeline and its job the server answers, with the options echoed (where the inbox reads them), and tells the user.
        /// </summary>
        [Fact]
        public void GenerateReport_SendsTheOptions_AndKeepsThePipelineForTheInbox() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            minute.Revision = "1-server";
            var asked = new ConcurrentQueue<string>();
            using var server = MinutesSpace.Serve((path, body) => path.EndsWith("/refresh") ? "{\"access_token\":\"a2\",\"refresh_token\":\"r2\"}"
                : "{\"_id\":\"pipe1\",\"Name\":\"Weekly\",\"IdRoot\":\"" + site.Id + "\",\"Options\":" + body + ","
                + "\"Jobs\":[{\"_id\":\"job1\",\"ancestorId\":\"pipe1\",\"Name\":\"Report\",\"IsVisible\":true,\"ExportStatus\":1}]}", asked);

            _ = menu.ExportMinuteCommand.ExecuteAsync();
            var popup = await MinutesSpace.PopupAsync<MinuteExportOptionsPopup>();
            var options = (MinuteExportOptionsViewModel)popup.BindingContext;
            await AppTestHost.Until(() => options.Sections.Any());
            // The user picks the options on their tiles: one report type, the general notes alone.
            Assert.True(MinutesSpace.Shows(options.ReportTypes.First().ToString()));
            // The sections are under their header: a tap opens them.
            BatMobile.Host.Platform.HostScreen.Tap(BatMobile.Host.Platform.HostScreen.Find(Wording.Minutes.exportSectionSections, "tap"));
            var general = options.Sections.First(s => s.Section == Section.General);
            foreach (var picked in options.SelectedReportTypes.Cast<object>().Concat(options.SelectedSections).Where(o => o != general).ToList())
                MinutesSpace.Tap(picked.ToString());
            MinutesSpace.Tap(options.ReportTypes.First().ToString());
            if (!options.SelectedSections.Contains(general))
                MinutesSpace.Tap(general.ToString());
            MinutesSpace.Tap(Wording.Business.export);
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<NotificationPopup>().Any());

            Assert.DoesNotContain(popup, PopupNavigation.Instance.PopupStack);
            var sent = Assert.Single(asked, r => r.StartsWith("POST ")).Split(' ', 3);
            Assert.StartsWith($"/webservices/exportservices/siteminutes/{site.Id}/{minute.Id}?", sent[1]);
            var body = JObject.Parse(sent[2]);
            Assert.Equal(("SiteMinuteExportsOptionsDto", options.ReportTypes.First().ReportType.ToString(), true, false),
                ((string)body["$type"], (string)body["ExportGroups"].Single()["Type"], (bool)body["ExportOptions"]["GeneralNotes"], (bool)body["ExportOptions"]["RolesNotes"]));
            var pipeline = Assert.Single(await ExportAccessor.GetAllSiteMinuteExportPipelinesAsync());
            Assert.Equal(("pipe1", "job1"), (pipeline.Id, (await ExportAccessor.GetPipelineExportJobsAsync("pipe1")).Single().Id));
        });
    }
}
