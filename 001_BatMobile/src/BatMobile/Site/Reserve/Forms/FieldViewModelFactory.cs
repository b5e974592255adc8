/*
 * Builds the view model for a single form field, picking its class from the field's runtime type
 * or, for custom fields, from the field's Id. CreateViewModel is the entry point: a CustomField
 * goes to CreateLegacyFieldViewModel, and any other field goes to CreateCoreFieldViewModel. Every
 * view model built gets the same form values, and most also get the site model. Only the
 * entreprise and lot view models also get the ListEntreprisesLotsViewModel. Nothing is kept
 * between calls, and a field that matches no branch ends in an ArgumentException.
 */
using System;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.Forms.Core.Fields.Dates;
using SolbeRia.Forms.Core.Fields.Lists;
using SolbeRia.Forms.Core.Fields.Lists.MultipleList;
using SolbeRia.Forms.Core.Values;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Site.Reserve.Forms.CoreFields.MultipleChoices;
using BatMobile.Site.Reserve.Forms.LegacyFields;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;

namespace BatMobile.Site.Reserve.Forms
{
    public static class FieldViewModelFactory
    {
        public static FieldViewModelBase CreateViewModel(IField field, IFormValues formValues, SiteModel chantier, ListEntreprisesLotsViewModel listVMELR)
        {
            // The legacy builder takes the site before the form values, the reverse of the core
            // builder's order, so the arguments are swapped here.
            if (field is CustomField submittedReserveField)
            {
                return CreateLegacyFieldViewModel(submittedReserveField, chantier, formValues, listVMELR);
            }

            return CreateCoreFieldViewModel(field, formValues, chantier);
        }

        /// <summary>
        /// Tests the field against four classes in turn and returns the first match. Of these, only
        /// the open string list view model also receives the site.
        /// </summary>
        public static FieldViewModelBase CreateCoreFieldViewModel(IField field, IFormValues formValues, SiteModel site)
        {
            if (field is StringListField stringListField)
            {
                return new StringListFieldViewModel(stringListField, formValues);
            }
            else if (field is OpenStringListField openStringListField)
            {
                return new OpenStringListFieldViewModel(openStringListField, formValues, site);
            }
            else if (field is MultipleStringListField multipleStringListField)
            {
                return new MultipleStringListFieldViewModel(multipleStringListField, formValues);
            }
            else if (field is DateField dateField)
            {
                return new DateFieldViewModel(dateField, formValues);
            }
            else
            {
                // Any other type ends here, including a null field, because a null matches none of
                // the type tests above.
                throw new ArgumentException("The type of the field is unknown", nameof(field));
            }
        }

        public static LegacyFieldViewModel CreateLegacyFieldViewModel(IField field, SiteModel chantier, IFormValues formValues, ListEntreprisesLotsViewModel listVMELR)
        {
            // Matches the exact, case-sensitive Id string. The field's type is not checked here,
            // so a field that is not a CustomField but has one of these Ids still gets a legacy
            // view model.
            switch (field.Id)
            {
                case "DateButoirFieldId":
                    return new DateButoirFieldViewModel(field, chantier, formValues);
                case "PriorityFieldId":
                    return new PriorityFieldViewModel(field, chantier, formValues);
                case "EntrepriseFieldId":
                    // The entreprise and lot view models receive the same listVMELR reference that
                    // the caller passed in.
                    return new EntrepriseFieldViewModel(field, chantier, formValues, listVMELR);
                case "LotFieldId":
                    return new LotFieldViewModel(field, chantier, formValues, listVMELR);
                case "EtapeFieldId":
                    return new EtapeFieldViewModel(field, chantier, formValues);
                case "ObservationFieldId":
                    return new ObservationFieldViewModel(field, chantier, formValues);
                case "IntituleFieldId":
                    return new IntituleFieldViewModel(field, chantier, formValues);
                case "LocalisationFieldId":
                    return new LocalisationFieldViewModel(field, chantier, formValues);
                default:
                    // A custom field whose Id is none of the eight above, or is null, fails here.
                    throw new ArgumentException("The id of the field is not a known native field", nameof(field));
            }
        }

    }
}
