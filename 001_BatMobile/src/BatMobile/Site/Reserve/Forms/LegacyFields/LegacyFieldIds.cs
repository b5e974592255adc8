/*
 * Holds the string ids that identify legacy fields on reserve form templates, and the subset
 * counted as known custom fields.
 */
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Forms.LegacyFields
{
    /// <summary>
    /// ValueHelperFactory switches on string literals equal to these values, not on the constants,
    /// so a changed value here must be changed there too.
    /// </summary>
    public static class LegacyFieldIds
    {
        // les champs modifiables du core
        public const string ObservationFieldId = "ObservationFieldId";
        /// <summary>
        /// The name ends in "ID" but the value ends in "Id"; only the value is compared against
        /// field ids.
        /// </summary>
        public const string AppointmentFieldID = "AppointmentFieldId";

        public const string IntituleFieldId = "IntituleFieldId";
        public const string EtapeFieldId = "EtapeFieldId";
        public const string LocalisationFieldId = "LocalisationFieldId";
        public const string DateButoirFieldId = "DateButoirFieldId";
        public const string EntrepriseFieldId = "EntrepriseFieldId";
        public const string LotFieldId = "LotFieldId";
        public const string PriorityFieldId = "PriorityFieldId";

        // les champs devenus fixes du core
        public const string PlanFieldId = "PlanListId";
        /// <summary>
        /// As with PlanFieldId, the value differs from the constant's name; lookups compare the
        /// value, so a field with id "EtatListId" is the state field.
        /// </summary>
        public const string StateFieldId = "EtatListId";
        public const string ModuleFieldId = "ModuleListId";
        public const string SiteFieldId = "SiteListId";
        
        // les champs fixes non disponibles dans le core
        public const string RDVFixedId = "RDVFixedId";
        public const string NextContributorId = "NextContributorId";
        public const string IssuerId = "IssuerId"; 

        public const string SubcontractorObservationId = "SubcontractorObservationId";
        public const string CreationDateId = "CreationDateId";
        public const string CorrectionDateId = "CorrectionDateId";
        public const string ValidationDateId = "ValidationDateId";
        public const string EditionDateId = "EditionDateId";
        public const string LastEditorId = "LastEditorId";
        public const string RemindersId = "RemindersId";

        public const string AuditFormTemplateId = "AuditFormTemplateId";

        public const string GroupFieldId = "GroupId";
        public const string MeasureFieldId = "MeasureId";

        /// <summary>
        /// Holds only the nine editable ids; KnownEnabledFields keeps a custom field only if its id
        /// is here, so fixed ids such as "EtatListId" are filtered out.
        /// </summary>
        public static readonly IEnumerable<string> KnownFields = new[]
        {
            ObservationFieldId, 
            AppointmentFieldID, 
            IntituleFieldId,
            EtapeFieldId, 
            LocalisationFieldId, 
            DateButoirFieldId, 
            EntrepriseFieldId,
            LotFieldId, 
            PriorityFieldId 
        };
    }
}
