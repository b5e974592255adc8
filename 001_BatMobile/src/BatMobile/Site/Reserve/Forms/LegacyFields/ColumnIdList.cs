namespace BatMobile.Site.Reserve.Forms.LegacyFields
{
    /// <summary>
    /// Ids of the fixed columns of the reserves list, named after their values; they are the ids
    /// of the fixed fields.
    /// </summary>
    public static class ColumnIdList
    {
        public const string SiteListId = LegacyFieldIds.SiteFieldId;
        public const string ModuleListId = LegacyFieldIds.ModuleFieldId;
        public const string PlanListId = LegacyFieldIds.PlanFieldId;
        public const string EtatListId = LegacyFieldIds.StateFieldId;
        public const string IssuerId = LegacyFieldIds.IssuerId;
        public const string NextContributorId = LegacyFieldIds.NextContributorId;
        public const string SubcontractorObservationId = LegacyFieldIds.SubcontractorObservationId;
        public const string CreationDateId = LegacyFieldIds.CreationDateId;
        public const string CorrectionDateId = LegacyFieldIds.CorrectionDateId;
        public const string ValidationDateId = LegacyFieldIds.ValidationDateId;
        public const string EditionDateId = LegacyFieldIds.EditionDateId;
        public const string LastEditorId = LegacyFieldIds.LastEditorId;
        public const string RemindersId = LegacyFieldIds.RemindersId;
    }
}
