using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BatMobile.Dashboard;
using BatMobile.FormTemplates;
using BatMobile.Modules;
using BatMobile.Site;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Sites;
using BatMobile.Skeleton.Save;
using BatMobile.Structure.Models;
using BatMobile.Skeleton.Users;
using Newtonsoft.Json;
using SolbeRia.Forms.Core.Fields.Custom;
using Xunit;

namespace BatMobile.Tests.Data
{
    /// <summary>The sites page's views across the sites under the current group.</summary>
    public class CrossSiteTests : SignedInTests
    {
        static object Current => ((BatMobile.Skeleton.Framework.IPageSkeleton)AppViewModel.Instance.Nav.CurrentPage).ViewModel;

        /// <summary>Signs in with sites "Site A" and "Site B" and the space's reserve form, as a sync leaves them.</summary>
        static async Task<SiteModel[]> SignInAsync(ApplicationStatus status, string licencesJson = null)
        {
            SiteModel[] sites = null;
            await DataSession.SignInAsync(status, async () =>
            {
                sites = new[] { new SiteModel("siteA" + Guid.NewGuid().ToString("N")), new SiteModel("siteB" + Guid.NewGuid().ToString("N")) };
                if (licencesJson != null)
                {
                    await GenericSaver.SaveOrUpdateBulkForImport(JsonConvert.DeserializeObject<System.Collections.Generic.List<BatMobile.Licenses.OrganizationLicencesDto>>(licencesJson.Replace("SITE", sites[0].Id)));
                }
                foreach (var (site, name) in sites.Zip(new[] { "Site A", "Site B" }))
                {
                    site.SiteInfos.Name = name;
                    await site.SaveForImport();
                    await site.SiteInfos.SaveForImport();
                    await (await site.GetRootZoneAsync()).SaveForImport();
                }
                var form = new ReserveFormTemplate { Id = "ReserveFormTemplate_Reserve" };
                typeof(ReserveFormTemplate).GetProperty("Fields", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form,
                    new[] { "IntituleFieldId", "DateButoirFieldId" }.Select(f => new CustomField { Id = f, IsEnabled = true }).ToArray());
                await form.SaveForImport();
            });
            // The sites page loads the sites' structure in the background.
            await AppTestHost.Until(() => SitesStructureManager.LocalInstance.GetAllAvailableSites().Select(s => s.Id).OrderBy(i => i).SequenceEqual(sites.Select(s => s.Id)));
            return sites;
        }

        /// <summary>The dashboard counts the reserves of every site under the group; touching a site's bar filters
        /// to it; "late defects" lists the reserves past their due date.</summary>
        [Fact]
        public void Dashboard_CountsTheSitesReserves_ABarFilters_LateDefectsAreListed() => AppTestHost.Run(async () =>
        {
            var sites = await SignInAsync(ApplicationStatus.Administrator);
            var service = new OprReserveAccessService(new ModuleContext());
            foreach (var (site, due) in new[] { (sites[0], DateTime.UtcNow.AddDays(-3)), (sites[1], DateTime.UtcNow.AddDays(3)), (sites[1], DateTime.UtcNow.AddDays(3)) })
            {
                var reserve = await service.CreateTypedReserveAsync(site, null);
                reserve.DateButoir = due;
                reserve.AddFirstHistoElements();
                await reserve.Save();
            }

            await ((SitesViewModel)Current).DashboardManager.OpenDashboardCommand.ExecuteAsync();
            var vm = (DashboardViewModel)Current;
            // Its load ends with the filters, which a touched bar sets.
            await AppTestHost.Until(() => !vm.IsLoading && vm.TotalCount == 3 && vm.LateCount == 1 && vm.SitesChartVM.Items.Count == 2);
            Assert.Equal((int)ReserveState.Raised, vm.PieItemList.Single().State);

            vm.SelectSiteColumnCommand.Execute(vm.SitesChartVM.Items.Single(i => i.Label == "Site B"));
            await AppTestHost.Until(() => vm.TotalCount == 2 && vm.LateCount == 0);

            vm.SelectSiteColumnCommand.Execute(vm.SitesChartVM.SelectedColumn);
            await AppTestHost.Until(() => vm.LateCount == 1);
            await vm.OpenLateDefectsListCommand.ExecuteAsync();
            var list = (DashboardReservesListViewModel)Current;
            await AppTestHost.Until(() => list.DisplayedReserves.Count == 1);
            Assert.Equal(sites[0].Id, list.DisplayedReserves.Single().Model.IdRoot);
        });

        /// <summary>A subcontractor's reserve list across the sites holds only the sites he can open (a licence on them),
        /// through the subcontractor's access service; the dashboard is not offered to him.</summary>
        [Fact]
        public void SubcontractorReserveList_HoldsOnlyTheLicensedSites_AndNoDashboard() => AppTestHost.Run(async () =>
        {
            var sites = await SignInAsync(ApplicationStatus.Subcontractor, "[{'id':'org','isLegacyEnabled':true,'modules':[{'name':'OPR','type':'C','projects':[{'projectId':'SITE','end':'"
                + DateTime.UtcNow.AddDays(2).ToString("o") + "'}]}]}]");
            var sitesVm = (SitesViewModel)Current;
            Assert.False(sitesVm.DashboardManager.OpenDashboardCommand.CanExecute(null));

            await sitesVm.SwitchToReservesCommand.ExecuteAsync();

            var list = (ReservesSiteListViewModel)Current;
            Assert.Equal(new[] { sites[0].Id }, list.Sites.Select(s => s.Id));
            Assert.IsType<SubcontractorGlobalReserveAccessService>(typeof(ReservesListViewModel).GetField("_reserveAccessService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list));
        });
    }
}
