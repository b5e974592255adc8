/*
 * Keeps a separate reserve numbering counter for each reserve module. It uses the site's
 * Numerotation under the opr key together with this module's Id, so each module counts on its own.
 * Reads only look up the current value. Increments and decrements change the counter by one and
 * save the Numerotation before returning. Reserves to compute come from the OPR base service and
 * are relabelled with this module's Id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Reserve.OPR;

namespace BatMobile.Site.Reserve.ReserveModules
{
    public class ReserveModuleAccessService : OprReserveAccessService
    {
        protected ReserveModule _reserveModule;
        public override ReserveModule ReserveModule => _reserveModule;
        public ReserveModuleAccessService(ReserveModule reserveModule, ModuleContext context) : base(context)
        {
            _reserveModule = reserveModule;
        }

        public override async Task<IEnumerable<ItemsToNumber>> GetReservesToComputeAsync(SiteModel chantier, CancellationToken token = default)
        {
            // Each item group from the base service is rewrapped under the opr key and this
            // module's Id, keeping its items. This lets numbering run against this module's
            // counter.
            return (await base.GetReservesToComputeAsync(chantier)).Select(item => new ItemsToNumber(NumerotationModulesHelper.opr, ReserveModule.Id, item.Items));
        }

        public override async Task<int> GetCurrentNumberAsync(SiteModel chantier, string id = null)
        {
            Numerotation numerotation = await chantier.GetNumerotationChantierAsync();
            return numerotation.GetCurrentNumber(NumerotationModulesHelper.opr, _reserveModule.Id);
        }
        
        public override async Task<int> IncrementCurrentNumberAsync(SiteModel chantier, string id = null)
        {
            Numerotation numerotation = await chantier.GetNumerotationChantierAsync();
            // The Numerotation is saved before the result is returned, so callers get the value
            // only after the change is persisted.
            int res = numerotation.IncrementCurrentNumber(NumerotationModulesHelper.opr, _reserveModule.Id, 1);
            await numerotation.Save();
            return res;
        }
        public override async Task<int> DecrementCurrentNumberAsync(SiteModel chantier, string id = null)
        {
            Numerotation numerotation = await chantier.GetNumerotationChantierAsync();
            // This mirrors the increment: the counter drops by one under the same key pair and is
            // saved before returning.
            int res = numerotation.DecrementCurrentNumber(NumerotationModulesHelper.opr, _reserveModule.Id, 1);
            await numerotation.Save();
            return res;
        }
    }
}
