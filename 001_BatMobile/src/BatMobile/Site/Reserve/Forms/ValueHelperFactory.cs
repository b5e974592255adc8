/*
 * Chooses the value helper for a form field: custom fields are matched by their legacy id to a
 * specific helper, other fields by their runtime field type. Each call creates a new helper, and
 * unmatched ids or types throw ArgumentException.
 */
using System;
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Site.Reserve.Forms.Values;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.Forms.Core.Fields.Dates;
using SolbeRia.Forms.Core.Fields.Lists;
using SolbeRia.Forms.Core.Fields.Lists.MultipleList;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms
{
    public static class ValueHelperFactory
    {
        /// <summary>
        /// The literals repeat the values of LegacyFieldIds rather than using the constants. Nine
        /// editable ids plus the four fixed list ids have helpers; other ids there, such as
        /// "RDVFixedId" or "GroupId", reach the default and throw.
        /// </summary>
        private static IReserveFieldValueHelper GetLegacyHelper(this IField field)
        {
            switch (field.Id)
            {
                case "DateButoirFieldId":
                    return new LegacyFields.DateButoir.DateButoirValueHelper(field);
                case "EntrepriseFieldId":
                    return new LegacyFields.Entreprise.EntrepriseValueHelper(field);
                case "EtapeFieldId":
                    return new LegacyFields.Etape.EtapeValueHelper(field);
                case "IntituleFieldId":
                    return new LegacyFields.Intitule.IntituleValueHelper(field);
                case "LocalisationFieldId":
                    return new LegacyFields.Localisation.LocalisationValueHelper(field);
                case "LotFieldId":
                    return new LegacyFields.Lot.LotValueHelper(field);
                case "ObservationFieldId":
                    return new LegacyFields.Observation.ObservationsValueHelper(field);
                case "AppointmentFieldId":
                    return new LegacyFields.RDV.AppointmentsValueHelper(field);
                case "PriorityFieldId":
                    return new LegacyFields.Priority.PriorityValueHelper(field);
                case "PlanListId":
                    return new LegacyFields.Fix.ReservePlanValueHelper(field);
                case "EtatListId":
                    return new LegacyFields.Fix.ReserveStateValueHelper(field);
                case "ModuleListId":
                    return new LegacyFields.Fix.ReserveModuleValueHelper(field);
                case "SiteListId":
                    return new LegacyFields.Fix.SiteValueHelper(field);
                default:
                    // SubcontractorFieldViewModel's constructor does not catch this, so the
                    // exception propagates to whoever builds it.
                    throw new ArgumentException("The Id of the field is unknown", nameof(field));
            }
        }

        /// <summary>
        /// Type patterns are tried in order and the first match wins; a DateField, for instance,
        /// gets a ReserveDateValueHelper built on the typed field.
        /// </summary>
        private static IReserveFieldValueHelper GetFormsHelper(this IField field )
        {
            switch (field)
            {
                case DateField dateField:
                    return new ReserveDateValueHelper(dateField);
                case StringListField stringListField:
                      return new ReserveStringListValueHelper(stringListField);
                case MultipleStringListField multipleStringListField:
                    return new ReserveMultipleStringListValueHelper(multipleStringListField);
                case OpenStringListField openStringListField:
                    return new ReserveOpenStringListValueHelper(openStringListField);
                default:
                    throw new ArgumentException("The type of the field is unknown", nameof(field));
            }
        }
        
        
        /// <summary>
        /// Example: a CustomField with id "EtatListId" yields a ReserveStateValueHelper, while a
        /// StringListField yields a ReserveStringListValueHelper; a custom field is never tried by
        /// type, even if its id is unknown.
        /// </summary>
        public static IReserveFieldValueHelper GetHelper(this IField field)
        {
            if (field is CustomField)
                return field.GetLegacyHelper();
            return field.GetFormsHelper();
        }
    }
}
