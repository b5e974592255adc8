/*
 * Gives back a new, empty element of the same concrete type as the visited one. None of the source
 * element's data is copied. The overload is chosen by the static type each Accept override passes,
 * so a surface element yields a SurfaceAuditElement.
 */
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Utils;
using SolbeRia.PCL.SDK.Observable;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.Resolver
{
    public class AuditElementCloneResolver : IAuditElementResolver<AuditElementBase>
    {
        public AuditElementBase Resolve(SurfaceAuditElement element)
        {
            return new SurfaceAuditElement();
        }

        public AuditElementBase Resolve(MeterAuditElement element)
        {
            return new MeterAuditElement();
        }

        public AuditElementBase Resolve(AuditElement element)
        {
            return new AuditElement();
        }
    }
}
