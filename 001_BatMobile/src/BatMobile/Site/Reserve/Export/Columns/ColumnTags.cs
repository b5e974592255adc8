/*
 * Holds the string keys that identify reserve export columns. The GetReportColumnTag extension
 * maps each ReportColumnOption to one of these keys, and ColumnOptionFactory.CreateFromColumn uses
 * the result as the column's data key. The mapping is one to one for the listed options, and any
 * other option gets an empty key.
 */
using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Site.Reserve.Export.Columns
{
    public static class ColumnTags
    {
        // Columns tags.

        public static readonly string SiteTag = "chantierReserve";
        public static readonly string ModuleTag = "moduleReserve";
        public static readonly string NumberTag = "idReserve";
        public static readonly string PhotoTag = "photoReserve";
        public static readonly string PhotosTag = "integratedPhotos";
        public static readonly string PlanTag = "planReserve";
        public static readonly string SubcontractorObsTag = "stCommentReserve";
        public static readonly string RemindersTag = "reminderNumberReserve";
        public static readonly string IssuerTag = "issuerReserve";
        public static readonly string CreationDateTag = "dateCreation";
        public static readonly string CorrectionDateTag = "dateCorrectionReserve";
        public static readonly string ValidationDateTag = "dateValidationReserve";
        public static readonly string EditionDateTag = "dateEditionReserve";
        public static readonly string LastEditorTag = "lastEditorReserve";
        public static readonly string ObvobexSignalementTag = "obvobexSignalementReserve";
        public static readonly string StateTag = "etatReserve";
        /// <summary>
        /// Its value follows the same "FieldId" pattern as the custom field ids switched on in
        /// ColumnOptionFactory, unlike most tags here.
        /// </summary>
        public static readonly string NextContributorTag = "NextContributorFieldId";
        /// <summary>
        /// Also ends in "Id" rather than following the lower-case "...Reserve" pattern used by most
        /// other tags.
        /// </summary>
        public static readonly string LotEntrepriseTag = "LotEntrepriseId";
        public static readonly string ZoneTag = "zone";
        public static readonly string ReserveCommentsTag = "reserveComments";

        /// <summary>
        /// No ReportColumnOption case returns SectionTag, so GetReportColumnTag never produces it.
        /// </summary>
        public static readonly string SectionTag = "ChantierElementId";

        /// <summary>
        /// Extension method on ReportColumnOption. Each listed option returns exactly one tag, and
        /// no two options share a tag.
        /// </summary>
        public static string GetReportColumnTag(this ReportColumnOption column)
        {
            switch (column)
            {
                case ReportColumnOption.Site:
                    return ColumnTags.SiteTag;

                case ReportColumnOption.Module:
                    return ColumnTags.ModuleTag;

                case ReportColumnOption.Number:
                    return ColumnTags.NumberTag;

                case ReportColumnOption.Photo:
                    return ColumnTags.PhotoTag;

                // Photo and Photos map to different keys: PhotoTag for the single photo and
                // PhotosTag for the integrated photos.
                case ReportColumnOption.Photos:
                    return ColumnTags.PhotosTag;

                case ReportColumnOption.Plan:
                    return ColumnTags.PlanTag;

                case ReportColumnOption.SubcontractorObservations:
                    return ColumnTags.SubcontractorObsTag;

                case ReportColumnOption.Reminders:
                    return ColumnTags.RemindersTag;

                // The option is named Emetteur, but it maps to IssuerTag.
                case ReportColumnOption.Emetteur:
                    return ColumnTags.IssuerTag;

                case ReportColumnOption.CreationDate:
                    return ColumnTags.CreationDateTag;

                case ReportColumnOption.CorrectionDate:
                    return ColumnTags.CorrectionDateTag;

                case ReportColumnOption.ValidationDate:
                    return ColumnTags.ValidationDateTag;

                case ReportColumnOption.EditionDate:
                    return ColumnTags.EditionDateTag;

                case ReportColumnOption.LastEditor:
                    return ColumnTags.LastEditorTag;

                case ReportColumnOption.ObvobexSignalement:
                    return ColumnTags.ObvobexSignalementTag;

                case ReportColumnOption.State:
                    return ColumnTags.StateTag;

                case ReportColumnOption.NextContributor:
                    return ColumnTags.NextContributorTag;

                case ReportColumnOption.LotEntreprise:
                    return ColumnTags.LotEntrepriseTag;

                case ReportColumnOption.Zone:
                    return ColumnTags.ZoneTag;

                case ReportColumnOption.Comments:
                    return ColumnTags.ReserveCommentsTag;

                // Unlisted options return an empty key rather than throwing. A new enum value
                // without a case here would reach ColumnOption through CreateFromColumn with an
                // empty data key.
                default:
                    return string.Empty;
            }
        }
    }
}
