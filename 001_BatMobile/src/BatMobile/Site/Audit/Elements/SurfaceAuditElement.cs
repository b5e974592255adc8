/*
 * Defines a surface element that reuses the meter element's point list, database column and
 * serialization. Its only change is an Accept override, so resolvers call their
 * SurfaceAuditElement overload instead of the meter one.
 */
using BatMobile.Database;
using BatMobile.Site.Audit.Elements.Resolver;
using BatMobile.Skeleton.Users;
using System;

namespace BatMobile.Site.Audit.Elements
{
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    [Serializable]
    public class SurfaceAuditElement : MeterAuditElement
    {
        public SurfaceAuditElement()
            : base()
        {
        }

        public SurfaceAuditElement(
            string idRoot, string id, int number, string auditModuleId, string auditId, string idPlan, string formTemplateId)
            : base(idRoot, id, number, auditModuleId, auditId, idPlan, formTemplateId)
        {
        }

        /// <summary>
        /// Without this override, the inherited Accept would pass this as a MeterAuditElement, and
        /// resolvers would treat surfaces as meters.
        /// </summary>
        public override T Accept<T>(IAuditElementResolver<T> resolver)
        {
            return resolver.Resolve(this);
        }
    }
}
