/*
 * Global variant of subcontractor reserve access that only forwards the module context to its
 * base.
 */
using BatMobile.Modules;

namespace BatMobile.Site.Reserve
{
    public class SubcontractorGlobalReserveAccessService : SubcontractorReserveAccessService
    {
        public SubcontractorGlobalReserveAccessService(ModuleContext moduleContext) : base(moduleContext)
        {
        }
    }
}
