/*
 * Picks the reserve access service for a reserve module by comparing its id with the ids of the
 * three built-in modules, each of which has its own dedicated service. Any other id falls back to
 * the generic service bound to that module, and every call builds a fresh ModuleContext.
 */
using BatMobile.Modules;
using BatMobile.Site.Reserve.GDC;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.OPR;

namespace BatMobile.Site.Reserve.ReserveModules
{
    public static class ReserveAccessServiceFactory
    {
        public static IReserveCreateService CreateAccessService(ReserveModule module)
        {
            if (string.Equals(module.Id, ReserveModules.OprModule.Id))
            {
                return new OprReserveAccessService(new ModuleContext());
            }

            if (string.Equals(module.Id, ReserveModules.ObvobexModule.Id))
            {
                return new ObvobexReserveAccessService(new ModuleContext());
            }

            if (string.Equals(module.Id, ReserveModules.GdcModule.Id))
            {
                return new GdcReserveAccessService(new ModuleContext());
            }

            return new ReserveModuleAccessService(module, new ModuleContext());
        }
    }
}
