/*
 * Maps each audit element kind (surface, meter or general) to a value of type T.
 */
using BatMobile.Site.Audit.Elements.Options;

namespace BatMobile.Site.Audit.Elements.Resolver
{
	public interface IAuditElementResolver<T>
	{
		T Resolve(SurfaceAuditElement element);

		T Resolve(MeterAuditElement element);

		T Resolve(AuditElement element);
	}
}
