/*
 * Audit form template tied to one site, whose IdRoot holds the site id that the accessor's queries
 * filter on.
 */
using System;
using BatMobile.Database;
using BatMobile.FormTemplates.Audit;
using BatMobile.Skeleton;

namespace BatMobile.Site.Audit.FormTemplates
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class AuditFormTemplateChantier : AuditFormTemplate
    {
        public string IdRoot { get; set; }
    }
}
