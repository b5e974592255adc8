/*
 * Extends the general export context with one asynchronous call that yields the audit elements to
 * export. The elements come back typed by their shared base class, AuditElementBase.
 */
using BatMobile.Export;
using BatMobile.Site.Audit.Elements.Export.Options;
using BatMobile.Site.Audit.Elements.Options;
using PCLStorage;
using SolbeRia.XForms.SDK.Resources;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements
{
	public interface IAuditElementsExportContext : IExportContext
    {
        /// <inheritdoc cref="ReportModel.AuditElements" />
        Task<IEnumerable<AuditElementBase>> GetAuditElementsAsync();
    }

}
