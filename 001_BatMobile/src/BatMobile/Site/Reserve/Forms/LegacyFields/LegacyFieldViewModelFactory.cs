/*
 * Maps a legacy field's fixed id to the view model that edits it. Only the company, lot and title
 * fields receive the shared company/lot list view model. The stage field's view model depends on
 * the reserve's module. Any other id throws an ArgumentException, so a caller must pass only ids
 * known here.
 */
using System;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.ReserveModules;
using SolbeRia.Forms.Core.Fields;
using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;

namespace BatMobile.Site.Reserve.Forms.LegacyFields
{
    public static class LegacyFieldViewModelFactory
    {
        public static LegacyFieldViewModel CreateViewModel(IField field, SiteModel chantier, ReserveModelBase reserve, ListEntreprisesLotsReserveViewModel listVMELR)
        {
            // The ids are matched exactly and with case sensitivity.
            switch (field.Id)
            {
                case "EntrepriseFieldId":
                    return new EntrepriseFieldViewModel(field, chantier, reserve, listVMELR);

                case "LotFieldId":
                    return new LotFieldViewModel(field, chantier, reserve, listVMELR);

                case "ObservationFieldId":
                    return new ObservationFieldViewModel(field, chantier, reserve);

                case "IntituleFieldId":
                    return new ReserveIntituleFieldViewModel(field, chantier, reserve, listVMELR);

                case "DateButoirFieldId":
                    return new DateButoirFieldViewModel(field, chantier, reserve);

                case "LocalisationFieldId":
                    return new LocalisationFieldViewModel(field, chantier, reserve);

                case "EtapeFieldId":
                    // The comparison is ordinal; a reserve with a null module id, or with any
                    // module other than GdcModule, gets the Opr stage view model.
                    if (string.Equals(ReserveModules.ReserveModules.GdcModule.Id, reserve.ReserveModuleId))
                    {
                        return new EtapeFieldViewModel(field, chantier, reserve);
                    }
                    else
                    {
                        return new EtapeOprFieldViewModel(field, chantier, reserve);
                    }

                case "PriorityFieldId":
                    return new PriorityFieldViewModel(field, chantier, reserve);

                default:
                    // The message names the field parameter, not the unknown id that was received.
                    throw new ArgumentException("The id of the field is not a known native field", nameof(field));
            }
        }
    }
}
