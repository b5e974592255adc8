/*
 * Collects numbering work for every audit of every audit module on a site. It builds one
 * AuditAccessService per audit, runs their GetElementsToComputeAsync together, and flattens the
 * groups into one list.
 */
using BatMobile.Database.Accessors;
using BatMobile.Site.Numerotations;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit
{
	public class GlobalAuditAccessService
	{
		protected async Task<IEnumerable<AuditAccessService>> GetAllAuditAccessServicesAsync(SiteModel site)
		{
			var auditServices = new List<AuditAccessService>();
			foreach (var module in await site.GetAuditModulesAsync().NoSync())
			{
				var audits = await AuditAccessor.GetAuditsAsync(site.Id, module.Id).NoSync();
				// Each service gets a fresh, empty ModuleContext.
				auditServices.AddRange(audits.Select(audit => new AuditAccessService(module, new Modules.ModuleContext(), site.Id, audit.Id)));
			}

			return auditServices;
		}

		public async Task<IEnumerable<ItemsToNumber>> GetAuditElementsToComputeAsync(SiteModel site)
		{
			var accessorServices = await GetAllAuditAccessServicesAsync(site).NoSync();
			// Task.WhenAll runs all the queries concurrently, and a failure in any of them faults
			// the whole call.
			var items = await Task.WhenAll(accessorServices.Select(accessServices => accessServices.GetElementsToComputeAsync(site)));
			return items.SelectMany(i => i).ToList();
		}
	}
}
