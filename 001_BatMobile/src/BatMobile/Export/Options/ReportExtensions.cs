/*
 * Answers questions about a Report value: which wording labels it, which options-template id and
 * default-title resource key belong to it, which ReportType it starts with, and which availability
 * restrictions apply. Most lookups are switches whose unlisted values fall through to an empty
 * string, null or false; IsAvailableForLanguage instead falls through to true.
 * GetDefaultReportName chains GetDefaultReportNameKey into the business wording resources for the
 * current translator language. The lookups do not depend on each other, so the same Report can be
 * labelled, titled and filtered in any order.
 */
using System.Globalization;
using System.Text;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using BatMobile.Site.Audit.Elements.Options;
using BatMobile.Site.CompteRendu.Export;
using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Export.Options
{
    public static class ReportExtensions
    {
        /// <summary>
        /// True only for the two reserve reports and the two reception reports; every other Report,
        /// including Custom and Audit, gets false.
        /// </summary>
        public static bool CanHaveSectionFilter(this Report report)
        {
		    switch (report)
            {
                case Report.RapportReserves:
                case Report.FicheReserve:
                case Report.PVReception:
                case Report.PVReceptionLot:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The minutes report takes its id from SerializedSiteMinuteReportOptionsTemplate and Audit
        /// takes its id from SerializedAuditReportOptionsTemplate; the rest use
        /// SerializedReportOptionsTemplate. Custom and ArchiveSiteMinutes have no case and get an
        /// empty string.
        /// </summary>
        public static string GetTemplateModelId(this Report report)
        {
		    switch (report)
            {
                case Report.PVLivraison: return SerializedReportOptionsTemplate.ID_PVDelivery;
                case Report.PVLivraisonSyndic: return SerializedReportOptionsTemplate.ID_PVDeliveryCommonParts ;
                case Report.PVReception : return SerializedReportOptionsTemplate.ID_PVReception;
                case Report.PVReceptionLot : return SerializedReportOptionsTemplate.ID_PVReceptionLot;
                case Report.PVAnticipe: return SerializedReportOptionsTemplate.ID_PVDeliveryAnticipated;
                case Report.PVCles: return SerializedReportOptionsTemplate.ID_PVKeys;
                case Report.PVClesPsla: return SerializedReportOptionsTemplate.ID_PVKeysPsla;
                case Report.PVClesSyndic: return SerializedReportOptionsTemplate.ID_PVKeysCommonParts;
                case Report.RapportReserves: return SerializedReportOptionsTemplate.ID_Reserves;
                case Report.FicheReserve: return SerializedReportOptionsTemplate.ID_FicheReserves;
                case Report.CompteRenduReunion: return SerializedSiteMinuteReportOptionsTemplate.ID;
                case Report.Audit: return SerializedAuditReportOptionsTemplate.ID_Audit;
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a CultureInfo from Translator.Language for the lookup, so the title follows the
        /// translator language rather than the thread's UI culture. For example, Report.PVCles
        /// resolves the key pvKeysDefaultTitle in that culture.
        /// </summary>
        public static string GetDefaultReportName(this Report report)
        {
            return Wording.Business.ResourceManager.GetString(report.GetDefaultReportNameKey(), new CultureInfo(Translator.Language));
        }

        /// <summary>
        /// Returns a resource key name, not display text. PVCles and PVClesPsla share a key, as do
        /// PVReception and PVReceptionLot. CompteRenduReunion, Custom and ArchiveSiteMinutes get an
        /// empty key.
        /// </summary>
        public static string GetDefaultReportNameKey(this Report report)
        {
        switch (report)
            {
                case Report.PVLivraison:
                    return "pvDeliveryDefaultTitle";
                case Report.PVAnticipe: 
                    return "pvDeliveryAnticipatedDefaultTitle";
                case Report.PVCles:
                case Report.PVClesPsla:
                    return "pvKeysDefaultTitle";
                case Report.RapportReserves:
                    return "defaultReportName";
                case Report.FicheReserve:
                    return "fiche";
                case Report.PVLivraisonSyndic:
                    return "pvDeliveryCommonPartsDefaultTitle";
                case Report.PVClesSyndic:
                    return "pvKeysCommonPartsDefaultTitle";
                case Report.PVReception:
                case Report.PVReceptionLot:
                    return "pvReceptionDefaultTitle";
                case Report.Audit:
                    return "exportAuditDefaultTitle";
            }
            return string.Empty;
        }
        /// <summary>
        /// Labels are not unique per value: RapportReserves and Audit both show reportDefects, and
        /// PVCles and PVClesPsla both show pvKeys. Unlisted reports get an empty string.
        /// </summary>
        public static string GetValueToString(this Report report)
        {
            switch (report)
            {
                case Report.PVLivraison: 
                    return Wording.Business.pvDelivery;
                case Report.PVAnticipe: 
                    return Wording.Business.pvAnticipe;
                case Report.PVLivraisonSyndic: 
                    return Wording.Business.pvDeliveryCommonParts;
				case Report.PVCles: 
                case Report.PVClesPsla: 
                    return Wording.Business.pvKeys;
                case Report.PVClesSyndic: 
                    return Wording.Business.pvKeysCommonParts;
                case Report.PVReception: 
					return Wording.Business.pvReception;
                case Report.PVReceptionLot: 
	                return Wording.Business.pvReceptionLot;
                case Report.RapportReserves: 
                case Report.Audit: 
                    return Wording.Business.reportDefects;
                case Report.FicheReserve: 
                    return Wording.Business.fiche;
                case Report.Custom: 
                    return Wording.Skeleton.custom;
                case Report.CompteRenduReunion: 
                    return Wording.Minutes.minute;
				case Report.ArchiveSiteMinutes: 
					return Wording.Minutes.reportHistory;
            }
            return string.Empty;
        }

        /// <summary>
        /// Nullable so that reports without a default grouping can return null. The listed reports
        /// include Custom and Audit but not RapportReserves, FicheReserve or the minutes reports,
        /// and they all start as ReportType.Full.
        /// </summary>
        public static ReportType? GetDefaultReportType(this Report report)
        {
		    switch (report)
            {
                case Report.PVLivraison:
                case Report.PVReception:
                case Report.PVReceptionLot:
                case Report.PVLivraisonSyndic:
                case Report.PVAnticipe:
                case Report.PVCles:
                case Report.PVClesPsla:
                case Report.PVClesSyndic:
                case Report.Custom:
                case Report.Audit:
                    return ReportType.Full;
            }
            return null;
        }

		/// <summary>
		/// Only the two syndic variants count as shared-areas reports.
		/// </summary>
		public static bool IsSharedAreasReport(this Report report)
		{
			return report == Report.PVClesSyndic || report == Report.PVLivraisonSyndic;
		}

        /// <summary>
        /// True for the six delivery and key reports, including PVClesPsla. Reception reports are
        /// not in this list; IsOPRRestricted covers them.
        /// </summary>
        public static bool IsObvobexRestricted(this Report report)
        {
			switch (report)
			{
				case Report.PVAnticipe:
				case Report.PVCles:
				case Report.PVClesSyndic:
				case Report.PVLivraison:
				case Report.PVLivraisonSyndic:
				case Report.PVClesPsla:
					return true;
			}
			return false;
		}

        /// <summary>
        /// Only the reception reports depend on language, and they are available for ENGLISH_GBR
        /// and FRENCH alone. For example, PVReception with ENGLISH returns false, while every other
        /// report returns true for any language.
        /// </summary>
        public static bool IsAvailableForLanguage(this Report report, DefaultLanguage language)
        {
            switch (report)
            {
                case Report.PVReception:
                case Report.PVReceptionLot:
                    return language == DefaultLanguage.ENGLISH_GBR || language == DefaultLanguage.FRENCH;
            }
            return true;
        }

        /// <summary>
        /// True only for PVReception and PVReceptionLot, the same pair that IsAvailableForLanguage
        /// limits by language.
        /// </summary>
        public static bool IsOPRRestricted(this Report report)
        {
            switch (report)
            {
                case Report.PVReception:
                case Report.PVReceptionLot:
                    return true;
            }
            return false;
        }

        public static bool IsAuditRestricted(this Report report)
        {
            switch (report)
            {
                case Report.Audit:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Passes the two reserve reports to the SDK's NotIn helper, so the result depends on that
        /// helper's membership test. RapportReserves and FicheReserve are the values set apart from
        /// every other report.
        /// </summary>
        public static bool IsForbiddenForSubcontractor(this Report report)
        {
            return report.NotIn(
                Report.RapportReserves,
                Report.FicheReserve
            );
        }
    }
}
