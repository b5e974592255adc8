using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Host.Platform;
using Plugin.LocalNotification;
using Xunit;

namespace BatMobile.Tests.Data
{
    public class ReportsTests : SignedInTests
    {
        /// <summary>
        /// The inbox, opened by the sites page's menu, shows the pipelines the server lists; a pipeline's header opens
        /// its jobs, and a finished job's menu downloads its file, which is written and notified.
        /// </summary>
        [Fact]
        public void Inbox_ShowsTheServerPipelines_AndDownloadWritesTheFileAndNotifies() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync();
            s.Answer = (method, url, body) =>
                url.Contains("/exportservices/pipelines") ? (200, "[{\"_id\":\"pipe1\",\"Name\":\"Minutes\",\"IdRoot\":\"site1\",\"Options\":{\"$type\":\"SiteMinuteExportsOptionsDto\"},"
                    + "\"Jobs\":[{\"_id\":\"job1\",\"ancestorId\":\"pipe1\",\"Name\":\"Report\",\"IsVisible\":true,\"ExportStatus\":4,\"DirectLink\":\"" + s.Host + "/files/r.pdf\",\"ExpirationDate\":\"2999-01-01\"}]}]")
                : url == "/files/r.pdf" ? (200, "PDF") : null;
            HostScreen.Tap(HostScreen.Find(Wording.Business.reportsInbox, "menu"));
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Text?.StartsWith("Minutes") == true && l.Kind == "tap"));
            HostScreen.Tap(HostScreen.Find("Minutes", "tap"));
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Kind == "row"));
            // The job's menu (the last one: the pipeline's header has its own), then its download.
            HostScreen.Tap(HostScreen.Lines().Last(l => l.Text == "<f142>").Number);
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Text?.Contains(Wording.Business.download) == true));
            HostScreen.Tap(HostScreen.Find(Wording.Business.download, "row"));
            NotificationRequest done = null;
            for (int i = 0; i < 300 && done == null; i++, await Task.Delay(10))
            {
                done = (await LocalNotificationCenter.Current.GetDeliveredNotificationList()).FirstOrDefault(n => n.Title == Wording.Skeleton.downloadEnded);
            }
            Assert.Equal("Report.pdf", done?.Description);
            Assert.Equal("PDF", File.ReadAllText(done.ReturningData));
        });

        /// <summary>
        /// A pending export job whose poll fails (the server briefly unavailable) is kept, so a later poll still learns
        /// that its report is ready.
        /// </summary>
        [Fact]
        public void PendingJob_IsKeptWhenItsPollFails() => AppTestHost.Run(async () =>
        {
            string jobId = "job" + System.Guid.NewGuid().ToString("N");
            using var s = await DataSession.CreateAsync(stored: async () => await new BatMobile.Export.Jobs.ExportJob
            {
                Id = jobId, Name = "Report", IsVisible = true, ExportStatus = BatMobile.Export.Jobs.ExportStatus.Pending,
                Tags = new System.Collections.Generic.Dictionary<BatMobile.Export.ExportTag, string> { { BatMobile.Export.ExportTag.ExportPipelineId, "pipe1" } }
            }.SaveForImport());
            s.Answer = (method, url, body) => url.Contains(jobId) ? (503, "") : null;

            // One poll of the pending jobs, as the fetch service runs it at its interval.
            await (Task)typeof(BatMobile.Export.ExportPipelinesFetchService).GetMethod("FetchExportPipelinesAsync", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(BatMobile.Export.ExportPipelinesFetchService.Instance, new object[] { System.Threading.CancellationToken.None });

            Assert.Contains(await BatMobile.Database.Accessors.ExportAccessor.GetAllExportJobsAsync(), j => j.Id == jobId);
            Assert.Contains(s.Requests, r => r.StartsWith("GET ") && r.Contains(jobId));
        });
    }
}
