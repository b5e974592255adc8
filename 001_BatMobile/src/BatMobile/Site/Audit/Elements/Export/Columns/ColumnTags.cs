/*
 * Holds the string tags that identify export columns and maps each built-in ReportColumnOption to
 * its tag. ColumnOptionFactory uses the mapping as a column's tag, and the columns view model uses
 * it to look up each column's sort index.
 */
using System;

using BatMobile.Site.Audit.Elements.Options;

namespace BatMobile.Site.Audit.Elements.Export.Columns
{
    public static class ColumnTags
    {
        public static readonly string SiteTag = "chantierReserve";
        public static readonly string ModuleTag = "auditModule";
        public static readonly string NumberTag = "idReserve";
        public static readonly string PhotoTag = "photoReserve";
        public static readonly string PhotosTag = "integratedPhotos";
        public static readonly string PlanTag = "planReserve";
        public static readonly string GroupTag = "formTemplateGroup";
        public static readonly string FormTag = "formTemplate";
        public static readonly string TypeTag = "auditFormType";
        public static readonly string MeasureTag = "measure";
        public static readonly string IssuerTag = "issuerReserve";
        public static readonly string CreationDateTag = "dateCreation";
        public static readonly string LastEditorTag = "lastEditorReserve";
        public static readonly string StateTag = "StateId";
        public static readonly string LotEntrepriseTag = "LotEntrepriseId";
        public static readonly string SectionTag = "ChantierElementId";

        /// <summary>
        /// Twelve enum values map to a tag, and Emetteur maps to IssuerTag. SiteTag, ModuleTag,
        /// LastEditorTag and SectionTag have no case here, so this mapping never returns them.
        /// ReportColumnOption.None and any value without a case give an empty string, and callers
        /// get that empty string as the tag or the sort key.
        /// </summary>
        public static string GetReportColumnTag(this ReportColumnOption column)
        {
            switch (column)
            {
                case ReportColumnOption.Number: return NumberTag;
                case ReportColumnOption.Photo: return PhotoTag;
                case ReportColumnOption.Photos: return PhotosTag;
                case ReportColumnOption.Plan: return PlanTag;
                case ReportColumnOption.Emetteur: return IssuerTag;
                case ReportColumnOption.CreationDate: return CreationDateTag;
                case ReportColumnOption.State: return StateTag;
                case ReportColumnOption.LotEntreprise: return LotEntrepriseTag;
                case ReportColumnOption.Group: return GroupTag;
                case ReportColumnOption.Form: return FormTag;
                case ReportColumnOption.Type: return TypeTag;
                case ReportColumnOption.Measure: return MeasureTag;
                case ReportColumnOption.None:
                default: return string.Empty;
            }
        }
    }
}
