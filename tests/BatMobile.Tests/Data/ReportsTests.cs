using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Export;
using Plugin.LocalNotification;
using Xunit;

namespace BatMobile.Tests.Data
{
    public class ReportsTests : SignedInTests
    {
        /// <summary>B7: the inbox shows the pipelines and jobs the server lists; a download writes the file and notifies.</summary>
        [Fact]
        public void Inbox_ShowsTheServerPipelines_AndDownloadWritesTheFileAndNotifies() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync();
            s.Answer = (method, url, body) =>
                url.Contains("/exportservices/pipelines") ? (200, "[{\"_id\":\"pipe1\",\"Name\":\"Minutes\",\"IdRoot\":\"site1\",\"Options\":{\"$type\":\"SiteMinuteExportsOptionsDto\"},"
                    + "\"Jobs\":[{\"_id\":\"job1\",\"ancestorId\":\"pipe1\",\"Name\":\"Report\",\"IsVisible\":true,\"ExportStatus\":4,\"DirectLink\":\"" + s.Host + "/files/r.pdf\"}]}]")
                : url == "/files/r.pdf" ? (200, "PDF") : null;
            var vm = new ReportsInboxViewModel(null);
            await vm.InitAsync(null);

            var job = vm.AvailablePipelines.Single().GetAvailableJobs().Single();
            Assert.Equal("job1", job.Model.Id);
            await job.DownloadCommand.ExecuteAsync();
            NotificationRequest done = null;
            for (int i = 0; i < 300 && done == null; i++, await Task.Delay(10))
            {
                done = (await LocalNotificationCenter.Current.GetDeliveredNotificationList()).FirstOrDefault(n => n.Title == Wording.Skeleton.downloadEnded);
            }
            Assert.Equal("Report.pdf", done?.Description);
            Assert.Equal("PDF", File.ReadAllText(done.ReturningData));
        });
    }
}
