/*
 * Moves a plan's defect reports between the OBVOBEX and OPR modules. Each direction first loads
 * the plan's site from `plan.IdRoot` and collects the reserves through access services. It then
 * calls `ChangeModuleAsync` on each reserve, one at a time.
 */
using BatMobile.Database.Accessors;
using BatMobile.Modules;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BatMobile.Site.Obvobex.Statut
{
    /// <summary>
    /// Moves defect reports between the warranty-period (OBVOBEX) module and the handover-inspection
    /// (OPR) module for one plan.
    /// </summary>
    public static class ReservesMigrationProcess
    {
        #region Méthodes

        public static async Task MigrateReservesFromObvobexToOprAsync(PlanModel plan)
        {
            // The site is passed to the access service together with the plan, so it is loaded
            // before any reserves are queried.
            var site = await LazySerialization.GetAsync<SiteModel>(plan.IdRoot, null);
            // `ToList` takes the full set of reserves before the first one is moved.
            var obvobexReserves = (await new ObvobexReserveAccessService(new ModuleContext())
                .GetTypedReserves(site, plan, CancellationToken.None)).ToList();

            foreach (var reserve in obvobexReserves)
                await reserve.ChangeModuleAsync(ReserveModules.OprModule);
        }

        public static async Task MigrateReservesFromOprToObvobex(PlanModel plan)
        {
            var site = await LazySerialization.GetAsync<SiteModel>(plan.IdRoot, null);
            // The reserve modules are looked up by `plan.IdRoot`, the same key used to load the
            // site.
            var submodulesOpr = await ReservesAccessor.GetReserveModulesByChantierAsync(plan.IdRoot);

            // Builds one service per reserve module plus one plain OPR service, typed as
            // `OprReserveAccessService` through the `Concat` type argument. For example, two
            // modules give three services.
            var accessServices = new List<OprReserveAccessService>(submodulesOpr
                .Select(reserveModule => new ReserveModuleAccessService(reserveModule, new ModuleContext()))
                .Concat<OprReserveAccessService>(
                    EnumerableTools.AsEnumerable(new OprReserveAccessService(new ModuleContext()))));

            // All the queries are started before any is awaited, so they can run together.
            var reservesTasks = accessServices
                .Select(accessService => accessService.GetTypedReserves(site, plan, CancellationToken.None))
                .ToList();
            // Flattens the per-service lists into one list before any reserve is moved.
            var reserves = (await Task.WhenAll(reservesTasks)).SelectMany(l => l).ToList();

            foreach (var reserve in reserves)
            {
                // Reserves in state 3 stay in OPR; every other reserve is moved to OBVOBEX.
                if (reserve.State != 3)
                    await reserve.ChangeModuleAsync(ReserveModules.ObvobexModule);
            }
        }

        #endregion
    }
}
