/*
 * Chooses the field view model for one field of an audit element. CustomField instances are routed
 * by their Id: three ids get audit-specific view models, and any other id falls back to the shared
 * FieldViewModelFactory. Other fields get an audit-specific view model only when they are an
 * OpenStringListField, and otherwise fall back to the shared factory as well.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Forms.LegacyFields;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;

namespace BatMobile.Site.Audit.Elements.Edition
{
	public static class AuditFieldViewModelFactory
    {
        public static FieldViewModelBase CreateViewModel(IField field, AuditElementBase auditElement, SiteModel chantier, ListEntreprisesLotsViewModel listVMELR)
        {
            if (field is CustomField customField)
            {
                return CreateLegacyFieldViewModel(customField, chantier, auditElement, listVMELR);
            }
            else
            {
                return CreateCoreFieldViewModel(field, auditElement, chantier);
            }
        }

		public static LegacyFieldViewModel CreateLegacyFieldViewModel(IField field, SiteModel chantier, AuditElementBase auditElement, ListEntreprisesLotsViewModel listVMELR)
		{
            // The match is on the exact Id string, so any other Id, including differently cased
            // ones, goes to the default branch.
            switch (field.Id)
            {
                case "IntituleFieldId":
					return new AuditElementIntituleFieldViewModel(field, chantier, auditElement);

				case "ObservationFieldId":
					return new AuditObservationFieldViewModel(field, chantier, auditElement);

                case "LocalisationFieldId":
					return new AuditLocalisationFieldViewModel(field, chantier, auditElement);

                default:
					return FieldViewModelFactory.CreateLegacyFieldViewModel(field, chantier, auditElement, listVMELR);
			}
		}

		public static FieldViewModelBase CreateCoreFieldViewModel(IField field, AuditElementBase auditElement, SiteModel site)
        {
            // Only this list type needs audit-specific handling here; every other core field is
            // built by the shared factory with the same element and site.
            if (field is SolbeRia.Forms.Core.Fields.Lists.OpenStringListField oplf)
            {
                return new AuditOpenStringListFieldViewModel(oplf, auditElement, site);

            }
            return FieldViewModelFactory.CreateCoreFieldViewModel(field, auditElement, site);
		}
	}
}
