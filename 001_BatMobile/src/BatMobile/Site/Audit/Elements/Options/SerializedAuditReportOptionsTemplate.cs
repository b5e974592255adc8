/*
 * A database-table subtype of the audit report options template that carries ID_Audit as a fixed
 * id. Both constructors only forward to the base.
 */
using BatMobile.Database;
using System;

namespace BatMobile.Site.Audit.Elements.Options
{
    [Serializable, DatabaseTable(DatabaseTableType.Standard)]
    public class SerializedAuditReportOptionsTemplate : AuditReportOptionsTemplateModel
    {
        public static readonly string ID_Audit = "SerializedAuditReportOptionsTemplate_Audit";

        public SerializedAuditReportOptionsTemplate() : base()
        {

        }

        public SerializedAuditReportOptionsTemplate(string id) : base(id)
        {

        }
    }
}
