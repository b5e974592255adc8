/*
 * Returns the reserves a subcontractor user may see on a site, either for one part model or for
 * the whole site. Both GetReservesAsync overloads first build a map from module id to whether that
 * module is enabled on the site. They then load the reserves and keep only those for which
 * ReservePredicateST, given that map, returns true. The predicate passes a reserve only for a
 * subcontractor user whose enterprise owns it, in an open state, with its module enabled.
 */
using BatMobile.Database.Accessors;
using BatMobile.Modules;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OPR;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using ReserveModules = BatMobile.Site.Reserve.ReserveModules;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve
{
    public class SubcontractorReserveAccessService : ReserveAccessServiceBase
    {
        /// <summary>
        /// Each read creates a new module instance, and its Id selects the reserves loaded in the
        /// part-model overload.
        /// </summary>
        public override Reserve.ReserveModules.ReserveModule ReserveModule => new Reserve.ReserveModules.ReserveModule();

        public SubcontractorReserveAccessService(Modules.ModuleContext moduleContext) : base(moduleContext) { }

        /// <summary>
        /// Builds the enabled flags for the OPR, OBVOBEX and GDC modules on the given site, awaited
        /// one after the other, so every map this returns holds the OPR key that ReservePredicateST
        /// falls back on.
        /// </summary>
        private async Task<Dictionary<string, bool>> ComputeModulesEnabledAsync(SiteModel chantier)
        {
            var mods = new Dictionary<string, bool>();
            mods.Add(ReserveModules.ReserveModules.OprModule.Id, await ApplicationModule.OPR.IsEnabledAsync(chantier));
            mods.Add(Reserve.ReserveModules.ReserveModules.ObvobexModule.Id, await ApplicationModule.OBVOBEX.IsEnabledAsync(chantier));
            mods.Add(Reserve.ReserveModules.ReserveModules.GdcModule.Id, await ApplicationModule.GDC.IsEnabledAsync(chantier));
            return mods;
        }

        protected override async Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, PartBaseModel model, CancellationToken token, Func<ReserveModelBase, Task<bool>> predicate)
        {
            var modules = await ComputeModulesEnabledAsync(chantier).NoSync();
            // The filtered sequence is copied into a list, so the predicate runs here once, not
            // again on each enumeration by the caller.
            return new List<ReserveModelBase>((await model.GetReservesByModuleAsync(ReserveModule.Id, token)).Where(reserve => ReservePredicateST(reserve, modules)));
        }

        protected override async Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, CancellationToken token, Func<ReserveModelBase, Task<bool>> predicate)
        {
            var modules = await ComputeModulesEnabledAsync(chantier).NoSync();
            // Site-wide variant: the reserves come from the site id rather than from a part model,
            // and the same filter is applied.
            return new List<ReserveModelBase>((await ReservesAccessor.GetReservesBySiteAsync(chantier.Id).NoSync()).Where(reserve => ReservePredicateST(reserve, modules)));
        }

        public override Task<ReserveModelBase> CreateReserveAsync(SiteModel chantier, string idContainer)
        {
            throw new NotImplementedException();
        }

        public override Task<Tuple<ReserveModelBase, Point?, PlanModel>> CreateReserveSuivanteAsync(SiteModel chantier, ReserveModelBase initReserve, PlanModel plan)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Combines four checks: the reserve's module is enabled, the current user is a
        /// subcontractor, the reserve is not marked for deletion, and its state and enterprise
        /// match.
        /// </summary>
        public bool ReservePredicateST(ReserveModelBase reserve, Dictionary<string, bool> modules)
        {
            var user = Session.CurrentUser;

            // A null reserve, a null module id or an id missing from the map falls back to the OPR
            // flag, so a reserve from module "X" is shown only if OPR is enabled.
            if (reserve?.ReserveModuleId == null || !modules.TryGetValue(reserve.ReserveModuleId, out var isEnabled))
                modules.TryGetValue(ReserveModules.ReserveModules.OprModule.Id, out isEnabled);

            if (reserve != null && user.IsSubcontractor() && isEnabled)
            {
                var correctState = !reserve.ToDelete;
                // Validated and Aborted reserves are excluded; only Raised, Corrected and Pending
                // pass.
                var stateList = new List<ReserveState> { ReserveState.Raised, ReserveState.Corrected, ReserveState.Pending };
                var isThisEnterpriseReserve = stateList.Any(s => (int)s == reserve.State);
                var userEnterpriseId = user.GetUserEntrepriseId();
                // A user with no enterprise id, or a reserve with none, never matches, so such a
                // subcontractor sees no reserves.
                var isCorrectEnterprise = reserve.EntrepriseId != null && !string.IsNullOrWhiteSpace(userEnterpriseId) && reserve.EntrepriseId == userEnterpriseId;
                return correctState && isCorrectEnterprise && isThisEnterpriseReserve;
            }

            // Null reserves, users who are not subcontractors and reserves whose module is
            // disabled all end here.
            return false;
        }

        public override Task<IEnumerable<ItemsToNumber>> GetReservesToComputeAsync(SiteModel chantier, CancellationToken token = default)
        {
            throw new NotImplementedException();
        }

        public override Task<int> GetCurrentNumberAsync(SiteModel chantier,  string id = null)
        {
            throw new NotImplementedException();
        }

        public override Task<int> IncrementCurrentNumberAsync(SiteModel chantier, string id = null)
        {
            throw new NotImplementedException();
        }

        public override Task<int> DecrementCurrentNumberAsync(SiteModel chantier, string id = null)
        {
            throw new NotImplementedException();
        }
    }
}
