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
            Assert.Equal(Wording.Skeleton.serviceAccessConnection + " " + Wording.Skeleton.verifyConnectionRetry, ReserveSite.Asked.Single());
            Assert.Empty(PopupNavigation.Instance.PopupStack.OfType<ReservesExportOptionsPopup>());
        });

        [Fact]
        public void Online_SendsTheRequestWithTheColumnsPickedAndKeepsItsPipelineAndJobs() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            await s.AddReserveAsync("Fissure", null);
            await s.OpenListAsync();
            var asked = new List<string>();
            string posted = null;
            using var server = FrameworkApp.Serve((r, body) =>
            {
                if (r.HttpMethod == "POST")
                    posted = body;
                return (200, r.Url.AbsolutePath.EndsWith("/refresh") ? "{\"access_token\":\"a\",\"refresh_token\":\"r\"}"
                    : "{\"_id\":\"pipe1\",\"Name\":\"Reserves\",\"IdRoot\":\"" + s.Site.Id + "\",\"Options\":{\"$type\":\"ReserveExportsOptions\"},\"Jobs\":[{\"_id\":\"job1\",\"ancestorId\":\"pipe1\",\"Name\":\"Report\",\"ExportStatus\":1}]}");
            }, asked);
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
            var columns = JObject.Parse(posted).SelectTokens("$..Columns[?(@.IsNeeded == true)].Id").Select(c => (string)c);
            Assert.Contains("dateCreation", columns);
            Assert.NotNull(await ReserveSite.StoredAsync<ReservesExportPipeline>("pipe1"));
            Assert.NotNull(await ReserveSite.StoredAsync<ExportJob>("job1"));
            Assert.Equal(Wording.Skeleton.exportRequestSent, PopupNavigation.Instance.PopupStack.OfType<NotificationPopup>().Single().Notification.Text);
        });

        [Fact]
        public void Refused_TheBackButtonLeavesThePopup() => AppTestHost.Run(async () =>
        {
            var vm = await ListAsync();
            var asked = new List<string>();
            using var server = FrameworkApp.ServeOnline((r, body) => r.Url.AbsolutePath.EndsWith("/refresh") ? (200, "{\"access_token\":\"a\",\"refresh_token\":\"r\"}") : (500, ""), asked);

            var export = vm.ExportReservesReportCommand.ExecuteAsync(Report.RapportReserves);
            ReservesExportOptionsPopup popup = null;
            await AppTestHost.Until(() => (popup = PopupNavigation.Instance.PopupStack.OfType<ReservesExportOptionsPopup>().SingleOrDefault()) != null);
            ReserveSite.Tap("OK", "button");
            await AppTestHost.Until(() => asked.Any(a => a.StartsWith("POST ")) && (export.IsCompleted || !((ReservesExportOptionsViewModel)popup.BindingContext).IsLoading));
            // As MainActivity hands the device's back button over.
            Rg.Plugins.Popup.Popup.SendBackPressed(() => { });
            await AppTestHost.Until(() => !PopupNavigation.Instance.PopupStack.Contains(popup));
            await export;
        });
    }
}
