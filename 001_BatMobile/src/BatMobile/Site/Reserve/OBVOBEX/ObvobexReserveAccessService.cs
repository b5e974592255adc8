/*
 * Gives reserves of the OBVOBEX module their access rule and their numbering. It reuses the OPR
 * service and swaps in the OBVOBEX module and counter key. Access needs the base OPR rule, then
 * the OBVOBEX defect right checked on the reserve's root for the current user. For numbering,
 * reserves still carrying the temporary suffix and flagged for update are batched per plan. The
 * site's counter is read as is, or moved up or down and then saved.
 */
using BatMobile.Modules;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Models;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Skeleton.Users;
using BatMobile.Structure.Models;
using Microsoft.AppCenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Structure.Models.Affectations;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.OBVOBEX
{
    public class ObvobexReserveAccessService : OprReserveAccessService
    {
        public override ReserveModule ReserveModule => ReserveModules.ReserveModules.ObvobexModule;

        public ObvobexReserveAccessService(ModuleContext context) : base(context)
        {

        }
        /// <summary>
        /// Requires the base rule first; the root lookup and OBVOBEX right check only run when the base
        /// allows access.
        /// </summary>
        protected override async Task<bool> RightReservePredicate(ReserveModelBase reserve)

        {
            bool res = await base.RightReservePredicate(reserve);
            if (res)
                res = await SitesStructureManager.LocalInstance.CheckRightAsync(await reserve.GetRootAsync(), Session.CurrentUser, ApplicationRights.OBVOBEX_defect_access);
            return res;
        }
        public override async Task<IEnumerable<ItemsToNumber>> GetReservesToComputeAsync(SiteModel chantier, CancellationToken token = default)
        {
            var rootZone = await chantier.GetRootZoneAsync();
            var reserves = await GetTypedReserves(chantier, rootZone, token);
            var groups = new List<ItemsToNumber>();

            // For example, three matching reserves, two on plan A and one on plan B, give two
            // batches. Already numbered or unchanged reserves are skipped.
            foreach (var reservesByPlan in reserves.Where(reserve => reserve.Suffixe.Equals(Numerotation.TemporarySuffixe) && reserve.ActionFlag == CouchDB.Document.ActionFlag.ToUpdate).GroupBy(reserve => reserve.IdPlan))
            {
                groups.Add(new ItemsToNumber(NumerotationModulesHelper.obvobex, reservesByPlan.Key, reservesByPlan));
            }
            // Empty when nothing matches, so callers get no batches rather than null.
            return groups;
        }

        /// <summary>
        /// Read-only lookup of the OBVOBEX counter, optionally scoped by id; nothing is saved.
        /// </summary>
        public override async Task<int> GetCurrentNumberAsync(SiteModel chantier, string id = null)
        {
            var numerotation = await chantier.GetNumerotationChantierAsync();
            return numerotation.GetCurrentNumber(NumerotationModulesHelper.obvobex, id);
        }

        public override async Task<int> IncrementCurrentNumberAsync(SiteModel chantier, string id = null)
        {
            var numerotation = await chantier.GetNumerotationChantierAsync();
            // The counter changes in memory first, then Save persists it. If Save fails, the new
            // value is not returned.
            var res = numerotation.IncrementCurrentNumber(NumerotationModulesHelper.obvobex, id);
            await numerotation.Save();
            return res;
        }
        public override async Task<int> DecrementCurrentNumberAsync(SiteModel chantier, string id = null)
        {
            var numerotation = await chantier.GetNumerotationChantierAsync();
            // Mirrors the increment. The lowered value is saved before it is returned.
            var res = numerotation.DecrementCurrentNumber(NumerotationModulesHelper.obvobex, id);
            await numerotation.Save();
            return res;
        }
    }
}
