/*
 * Maps each element kind to its plan item view model. Surface and meter elements get view models
 * that expose their points, and plain elements get the base plan item. The overload is picked
 * through each element's Accept override, which passes itself with its own static type.
 */
using BatMobile.Site.Audit.Elements.ViewModel;

namespace BatMobile.Site.Audit.Elements.Resolver
{
    public class AuditElementItemViewModelResolver : IAuditElementResolver<AuditElementPlanItemViewModel>
    {
        public AuditElementPlanItemViewModel Resolve(SurfaceAuditElement element)
        {
            return new AuditSurfaceElementItemViewModel(element);
        }

        public AuditElementPlanItemViewModel Resolve(MeterAuditElement element)
        {
            return new AuditMeterElementItemViewModel(element);
        }

        public AuditElementPlanItemViewModel Resolve(AuditElement element)
        {
            return new AuditElementPlanItemViewModel(element);
        }
    }
}
