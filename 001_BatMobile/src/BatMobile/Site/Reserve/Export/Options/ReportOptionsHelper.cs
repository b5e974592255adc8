/*
 * Lists the file formats and report types a user may choose when exporting. Report types depend on
 * the report, the request source, whether the current user is a subcontractor, which built-in
 * fields are enabled and the concrete access service type.
 */
using BatMobile.Export.Options;
using BatMobile.Site.Reserve.Forms.LegacyFields;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using BatMobile.Utils;
using PCLStorage;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.Export.Options
{
	public static class ReportOptionsHelper
	{
		#region File format

		public static IEnumerable<ReportFileFormat> GetAvailableReportFileFormats()
		{
			// CSV and Excel are left out of the offered formats.
			return ((ReportFileFormat[]) System.Enum.GetValues(typeof(ReportFileFormat)))
				.Except(new List<ReportFileFormat> { ReportFileFormat.CSV, ReportFileFormat.Excel });
		}

		#endregion

		#region Report Type 

		public static async Task<IEnumerable<ReportType>> GetAvailableTypesAsync(this Report report,
			ReportRequestSource requestSource,
			ReserveAccessServiceBase accessService)
		{
			var reportTypes = new List<ReportType> { ReportType.Full };
			if (report == Report.FicheReserve)
			{
				// For the defect sheet, the type list is replaced rather than extended. A request
				// coming from a defect gets Single, and any other request gets Full.
				reportTypes = new List<ReportType> { (requestSource == ReportRequestSource.Defect) ? ReportType.Single : ReportType.Full }.ToList();
				// Non-subcontractors get both group types in front: after the two inserts the
				// order is EntrepriseGroup, LotRoleGroup, then Single or Full.
				if (!Session.CurrentUser.IsSubcontractor())
				{
					reportTypes.Insert(0, ReportType.LotRoleGroup);
					reportTypes.Insert(0, ReportType.EntrepriseGroup);
				}
			}
			else
			{
				// Other reports start from Full and append group types in this fixed order as the
				// enabled fields and access service allow.
				if (await LegacyFieldTools.IsLegacyFieldEnabled(LegacyFieldIds.EntrepriseFieldId).NoSync())
				{
					reportTypes.Add(ReportType.EntrepriseGroup);
				}
				if (await LegacyFieldTools.IsLegacyFieldEnabled(LegacyFieldIds.LotFieldId).NoSync())
				{
					reportTypes.Add(ReportType.LotRoleGroup);
				}
				if (accessService is OBVOBEX.ObvobexReserveAccessService)
				{
					reportTypes.Add(ReportType.BienGroup);
				}

				if (accessService is GDC.GdcReserveAccessService)
				{
					reportTypes.Add(ReportType.GrilleGroup);
				}
			}
			return reportTypes;
		}

		#endregion
	}

}
