/*
 * Builds the view model that edits one form field of a reserve. CreateViewModel sends CustomField
 * instances to CreateLegacyFieldViewModel, which picks a view model class by the field's Id
 * string. It sends every other field to CreateCoreFieldViewModel, which handles open string lists
 * itself and passes the rest to FieldViewModelFactory. The same listVMELR instance reaches the
 * entreprise, lot and intitule view models.
 */
using System;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Forms.LegacyFields;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Site.Reserve.ReserveModules;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.Forms.Core.Fields.Lists;

namespace BatMobile.Site.Reserve.Edition
{
    public static class ReserveFieldViewModelFactory
    {
		/// <summary>
		/// The two helpers take the site and the reserve in opposite orders, so argument positions
		/// matter when calling them directly.
		/// </summary>
		public static FieldViewModelBase CreateViewModel(IField field, ReserveModelBase reserve, SiteModel chantier, ListEntreprisesLotsReserveViewModel listVMELR)
		{
			if(field is CustomField customField)
			{
				return CreateLegacyFieldViewModel(customField, chantier, reserve, listVMELR);
			}
			else
			{
				return CreateCoreFieldViewModel(field, reserve, chantier);
			}
		}

		public static LegacyFieldViewModel CreateLegacyFieldViewModel(IField field, SiteModel chantier, ReserveModelBase reserve, ListEntreprisesLotsReserveViewModel listVMELR)
		{
			// Ids are compared as exact strings, so any unmatched id, including a different
			// casing, reaches the default branch and throws ArgumentException.
			switch(field.Id)
			{
				case "EntrepriseFieldId":
				return new ReserveEntrepriseFieldViewModel(field, chantier, reserve, listVMELR);

				case "LotFieldId":
				return new ReserveLotFieldViewModel(field, chantier, reserve, listVMELR);

				case "ObservationFieldId":
				return new ReserveObservationFieldViewModel(field, chantier, reserve);

				case "IntituleFieldId":
				return new ReserveIntituleFieldViewModel(field, chantier, reserve, listVMELR);

				case "DateButoirFieldId":
				return new ReserveDateButoirFieldViewModel(field, chantier, reserve);

				case "LocalisationFieldId":
				return new ReserveLocalisationFieldViewModel(field, chantier, reserve);

				case "EtapeFieldId":

				// Only a reserve whose ReserveModuleId equals GdcModule.Id gets
				// ReserveEtapeFieldViewModel; any other module id falls through to
				// EtapeOprFieldViewModel.
				if (String.Equals(ReserveModules.ReserveModules.GdcModule.Id, reserve.ReserveModuleId))
				{
					return new ReserveEtapeFieldViewModel(field, chantier, reserve);
				}
				return new EtapeOprFieldViewModel(field, chantier, reserve);

				case "PriorityFieldId":
				return new PriorityFieldViewModel(field, chantier, reserve);

				default:
				throw new ArgumentException("The id of the field is not a known native field", nameof(field));
			}
		}

		public static FieldViewModelBase CreateCoreFieldViewModel(IField field, ReserveModelBase reserve, SiteModel site)
		{
			// Open string lists are caught before delegating, so they get the reserve-specific
			// view model rather than the shared factory's result.
			if(field is OpenStringListField listField)
			{
				return new ReserveOpenStringListFieldViewModel(listField, reserve, site);
			}
			return FieldViewModelFactory.CreateCoreFieldViewModel(field, reserve, site);
		}
	}
}
