/*
 * Chooses the value helper that reads and writes one form field of a reserve. Custom fields are
 * matched by their Id string to a dedicated legacy helper, and any other field is matched by its
 * runtime type to a generic forms helper. GetHelper is the only public entry point. Both private
 * branches throw ArgumentException for an Id or type they do not handle, so a new field needs a
 * case here before it can be used.
 */
using System;

using BatMobile;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Fix;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;

using SolbeRia.Forms.Core;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.Forms.Core.Fields.Dates;
using SolbeRia.Forms.Core.Fields.Lists;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.Values
{
    public static class ReserveValueHelperFactory
    {
        /// <summary>
        /// Every helper is built around the same field instance it was chosen for.
        /// </summary>
        private static IReserveFieldValueHelper GetLegacyHelper(this IField field)
        {
            switch (field.Id)
            {
                case "DateButoirFieldId": return new ReserveDateButoirValueHelper(field);
                case "EntrepriseFieldId": return new ReserveEntrepriseValueHelper(field);
                case "EtapeFieldId": return new ReserveEtapeValueHelper(field);
                case "IntituleFieldId": return new ReserveIntituleValueHelper(field);
                case "LocalisationFieldId": return new ReserveLocalisationValueHelper(field);
                case "LotFieldId": return new ReserveLotValueHelper(field);
                case "ObservationFieldId": return new ReserveObservationsValueHelper(field);
                case "PriorityFieldId": return new PriorityValueHelper(field);

                case "PlanListId": return new ReservePlanValueHelper(field);
                case "EtatListId": return new ReserveStateValueHelper(field);
                case "ModuleListId": return new ReserveModuleValueHelper(field);
                case "SiteListId": return new SiteValueHelper(field);
                case "RDVFixedId": return new ReserveRDVFixedValueHelper(field);
                case "NextContributorId": return new NextContributorValueHelper(field);

                // From here on, most cases build a ReserveReadOnlyValueHelper from three parts:
                // the field, a getter that casts the form item to ReserveModelBase, and a Wording
                // label.
                case "IssuerId": return new ReserveIssuerValueHelper(field);
                // The null-conditional cast returns an empty string for an item that is not a
                // reserve, so no exception is raised.
                case "SubcontractorObservationId": return new ReserveReadOnlyValueHelper<string>(field, ifv => (ifv as ReserveModelBase)?.SousTraitantCommentaire ?? string.Empty, Wording.Business.defectSubcontractorObservations);
                // A non-reserve item falls back to default(DateTime), which is DateTime.MinValue.
                case "CreationDateId": return new ReserveReadOnlyValueHelper<DateTime>(field, ifv => (ifv as ReserveModelBase)?.GetCreationDate() ?? default, Wording.Business.defectCreationDate);
                // These nullable dates stay null when the item is not a reserve. These two cases
                // pass a NullableComparer<DateTime>, and the non-nullable DateTime cases do not.
                case "CorrectionDateId": return new ReserveReadOnlyValueHelper<DateTime?>(field, ifv => (ifv as ReserveModelBase)?.GetCorrectionDate(), Wording.Business.defectCorrectionDate, new NullableComparer<DateTime>());
                case "ValidationDateId": return new ReserveReadOnlyValueHelper<DateTime?>(field, ifv => (ifv as ReserveModelBase)?.GetValidationDate(), Wording.Business.defectValidationDate, new NullableComparer<DateTime>());
                case "EditionDateId": return new ReserveReadOnlyValueHelper<DateTime>(field, ifv => (ifv as ReserveModelBase)?.GetLastEditionDate() ?? default, Wording.Business.defectEditionDate);
                case "LastEditorId": return new ReserveLastEditorValueHelper(field);
                // Returns the number of RelanceHistory entries, or 0 when the item is not a
                // reserve.
                case "RemindersId": return new ReserveReadOnlyValueHelper<int>(field, ifv => (ifv as ReserveModelBase)?.RelanceHistory.Count ?? 0, Wording.Business.defectReminders);
                // Any other Id on a custom field is rejected.
                default: throw new ArgumentException("The Id of the field is unknown", nameof(field));
            }
        }

        /// <summary>
        /// Checks the field's type in this order, and the first match wins. A field of any other
        /// type throws.
        /// </summary>
        private static IReserveFieldValueHelper GetFormsHelper(this IField field)
        {
            if (field is DateField dateField) return new ReserveDateValueHelper(dateField);
            if (field is StringListField stringListField) return new ReserveStringListValueHelper(stringListField);
            if (field is OpenStringListField openStringListField) return new ReserveOpenStringListValueHelper(openStringListField);
            throw new ArgumentException("The type of the field is unknown", nameof(field));
        }

        public static IReserveFieldValueHelper GetHelper(IField field)
        {
            // For example, a CustomField with Id "LotFieldId" gets a ReserveLotValueHelper, and a
            // DateField gets a ReserveDateValueHelper.
            return field is CustomField ? GetLegacyHelper(field) : GetFormsHelper(field);
        }
    }
}
