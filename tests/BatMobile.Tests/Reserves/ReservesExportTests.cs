/*
 * Tests report export from the OPR reserves list. ListAsync builds a list view model over a site
 * with one reserve. The tests check which reports the export command accepts, and that an offline
 * request only shows a connection message. They check that an online request posts the picked
 * columns, stores the returned pipeline and job, and can be relaunched from the reports inbox with
 * the same options. They also check that the back button closes the options popup after a failed
 * request. Online tests answer HTTP through a local FrameworkApp server that records each request
 * line in asked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Export.Jobs;
using BatMobile.Host.Platform;
using BatMobile.Export.Options;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Site.Reserve.Export;
using BatMobile.Site.Reserve.Export.Jobs;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Skeleton;
using BatMobile.Tests.Framework;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK.Services;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReservesExportTests : SignedInTests
    {
        private static async Task<ReservesListViewModel> ListAsync()
        {
            var s = await ReserveSite.CreateAsync();
            await s.AddReserveAsync("Fissure", null);
            // The view model is built and initialised without navigation, so tests that use it
            // call its command directly instead of tapping menus.
            var vm = new ReservesListViewModel(s.Service, s.Site, s.Plan, null, null);
            await vm.InitAsync();
            return vm;
        }

        /// <summary>Per report: OBVOBEX and audit reports are refused on an OPR list.</summary>
        [Theory]
        [InlineData(Report.RapportReserves, true)]
        [InlineData(Report.PVLivraison, false)]
        [InlineData(Report.Audit, false)]
        public void Report_IsOfferedOnlyWhereItsModuleAllows(Report report, bool offered) => AppTestHost.Run(async () =>
            Assert.Equal(offered, (await ListAsync()).ExportReservesReportCommand.CanExecute(report)));

        [Fact]
        public void Offline_TheRequestIsRefusedWithAMessage() => AppTestHost.Run(async () =>
        {
            var vm = await ListAsync();
            // The current connection helper is kept and restored in finally, so a failing export
            // cannot leave later tests without it.
            var connection = ApplicationServices.ConnectionHelper;
            // Not started: no network access known.
            ApplicationServices.ConnectionHelper = new ConnectivityService();
            ReserveSite.Answer(true);
            try
            {
                await vm.ExportReservesReportCommand.ExecuteAsync(Report.RapportReserves);
            }
            finally
            {
                ApplicationServices.ConnectionHelper = connection;
            }
            // The single alert is the two wording texts joined by one space.
            Assert.Equal(Wording.Skeleton.serviceAccessConnection + " " + Wording.Skeleton.verifyConnectionRetry, ReserveSite.Asked.Single());
            // Refused offline, so the options popup is never shown.
            Assert.Empty(PopupNavigation.Instance.PopupStack.OfType<ReservesExportOptionsPopup>());
        });

        [Fact]
        public void Online_SendsTheRequestWithTheColumnsPickedAndKeepsItsPipelineAndJobs_WhichTheInboxRelaunchesAlike() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            await s.AddReserveAsync("Fissure", null);
            await s.OpenListAsync();
            var asked = new List<string>();
            var posted = new List<string>();
            // The pipeline answered keeps the options posted, as the server does; the inbox lists it.
            string pipeline = null;
            // The lock guards posted, since the handler can be called while the test reads the
            // list. "/refresh" returns tokens. "/pipelines" returns an array of the stored
            // pipeline, or "[]" while pipeline is still null, because string concatenation treats
            // null as empty. Any other path sets pipeline once, through ??=, from the first such
            // request's body, and returns that same pipeline to every later request.
            using var server = FrameworkApp.Serve((r, body) =>
            {
                if (r.HttpMethod == "POST")
                    lock (posted) posted.Add(body);
                return (200, r.Url.AbsolutePath.EndsWith("/refresh") ? "{\"access_token\":\"a\",\"refresh_token\":\"r\"}"
                    : r.Url.AbsolutePath.EndsWith("/pipelines") ? "[" + pipeline + "]"
                    : pipeline ??= "{\"_id\":\"pipe1\",\"Name\":\"Reserves\",\"IdRoot\":\"" + s.Site.Id + "\",\"ExportType\":\"RapportReserves\",\"Options\":" + body + ",\"Jobs\":[{\"_id\":\"job1\",\"ancestorId\":\"pipe1\",\"Name\":\"Report\",\"IsVisible\":true,\"ExportStatus\":1}]}");
            }, asked);
            // Marks the session as online against the DefaultHostApi setting's address.
            AppTestHost.SignedInOnlineAt((string)AppTestHost.SettingsJson["DefaultHostApi"]);

            // The list's "generate document" menu, "reserves report"; in the options popup the creation date column picked, OK.
            ReserveSite.Tap(Wording.Skeleton.generateDocument, "menu");
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Text.Contains(Wording.Business.reportDefects)));
            ReserveSite.Tap(Wording.Business.reportDefects);
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<ReservesExportOptionsPopup>().Any(p => !((ReservesExportOptionsViewModel)p.BindingContext).IsLoading));
            ReserveSite.Tap(Wording.Business.creationDate, "row");
            ReserveSite.Tap("OK", "button");
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<NotificationPopup>().Any());

            Assert.Contains(asked, a => a.StartsWith("POST ") && a.Contains("/exportservices/reserves/" + s.Site.Id));
            var first = JObject.Parse(posted.Single());
            // The JSONPath selects the Id of every Columns entry, at any depth of the posted body,
            // whose IsNeeded is true.
            var columns = first.SelectTokens("$..Columns[?(@.IsNeeded == true)].Id").Select(c => (string)c);
            Assert.Contains("dateCreation", columns);
            // StoredAsync drops the cached copy first, so these reads show that the pipeline and
            // the job were written to the database.
            Assert.NotNull(await ReserveSite.StoredAsync<ReservesExportPipeline>("pipe1"));
            Assert.NotNull(await ReserveSite.StoredAsync<ExportJob>("job1"));
            Assert.Equal(Wording.Skeleton.exportRequestSent, PopupNavigation.Instance.PopupStack.OfType<NotificationPopup>().Single().Notification.Text);

            // The notification closed, the list's reports inbox shows the pipeline; its menu's "relaunch" asks the same report again.
            ReserveSite.Tap("<f057>");
            await AppTestHost.Until(() => !PopupNavigation.Instance.PopupStack.OfType<NotificationPopup>().Any());
            ReserveSite.Tap(Wording.Business.reportsInbox, "menu");
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Text?.StartsWith("Reserves") == true && l.Kind == "tap"));
            HostScreen.Tap(HostScreen.Find("<f142>"));
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Text?.Contains(Wording.Skeleton.relaunch) == true));
            ReserveSite.Answer(true);
            HostScreen.Tap(HostScreen.Find(Wording.Skeleton.relaunch, "row"));
            // The relaunch must post a second body. Its ExportOptions Columns and Inclusions are
            // compared as JSON text with the first body's. The ?. operators make a missing key
            // fail the Equal instead of throwing.
            await AppTestHost.Until(() => posted.Count == 2);
            var again = JObject.Parse(posted[1]);
            Assert.Equal(first["ExportOptions"]["Columns"].ToString(), again["ExportOptions"]?["Columns"]?.ToString());
            Assert.Equal(first["ExportOptions"]["Inclusions"].ToString(), again["ExportOptions"]?["Inclusions"]?.ToString());
        });

        [Fact]
        public void Refused_TheBackButtonLeavesThePopup() => AppTestHost.Run(async () =>
        {
            var vm = await ListAsync();
            var asked = new List<string>();
            // Tokens are answered on "/refresh" and every other request gets a 500, so the export
            // request fails.
            using var server = FrameworkApp.ServeOnline((r, body) => r.Url.AbsolutePath.EndsWith("/refresh") ? (200, "{\"access_token\":\"a\",\"refresh_token\":\"r\"}") : (500, ""), asked);

            // Not awaited here, so the popup can be driven while the command runs. It is awaited
            // at the end, so an exception it throws fails the test.
            var export = vm.ExportReservesReportCommand.ExecuteAsync(Report.RapportReserves);
            ReservesExportOptionsPopup popup = null;
            await AppTestHost.Until(() => (popup = PopupNavigation.Instance.PopupStack.OfType<ReservesExportOptionsPopup>().SingleOrDefault()) != null);
            ReserveSite.Tap("OK", "button");
            // Waits for the POST, then for the command to end or the popup to stop loading.
            await AppTestHost.Until(() => asked.Any(a => a.StartsWith("POST ")) && (export.IsCompleted || !((ReservesExportOptionsViewModel)popup.BindingContext).IsLoading));
            // As MainActivity hands the device's back button over.
            Rg.Plugins.Popup.Popup.SendBackPressed(() => { });
            await AppTestHost.Until(() => !PopupNavigation.Instance.PopupStack.Contains(popup));
            await export;
        });
    }
}
