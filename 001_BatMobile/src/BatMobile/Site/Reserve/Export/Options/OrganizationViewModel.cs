/*
 * Picks the label for how report entries are organized and wraps it in a view model. The parent
 * designation label depends on which reserve access service is in use. The view model therefore
 * keeps the service and passes it on each ToString call.
 */
using BatMobile.Site.Reserve.GDC;
using BatMobile.Site.Reserve.OBVOBEX;

namespace BatMobile.Site.Reserve.Export.Options
{
	public static class OrganizationExtensions
	{
		public static string ValueToString(this Organization organization, ReserveAccessServiceBase accessService)
		{
			switch (organization)
			{
				case Organization.Section:
					return Wording.Business.section;
				// The global service shows both plan and bien, the GDC service only bien, and any
				// other service, null included, only the plan title.
				case Organization.ParentDesignation:
					return accessService is GlobalReserveAccessService
						? Wording.Business.planTitle + " / " + Wording.Business.bien
						: (accessService is GdcReserveAccessService
							? Wording.Business.bien
							: Wording.Business.planTitle);
				default:
					return string.Empty;
			}
		}

		public static OrganizationViewModel ToViewModel(this Organization organization, ReserveAccessServiceBase accessService) => new OrganizationViewModel(organization, accessService);
		public static Organization GetSelectedOrganization(this ReportOptionsTemplateModel template) => (Organization)template.SelectedOrganization;
	}

	/// <summary>Defines the OrganizationViewModel type.</summary>
	public class OrganizationViewModel
	{
		ReserveAccessServiceBase _acessService;

		public Organization Organization { get; set; }

		public OrganizationViewModel(Organization organization, ReserveAccessServiceBase accessService)
		{
			_acessService = accessService;
			Organization = organization;
		}

		public override string ToString() => Organization.ValueToString(_acessService);
	}
}
