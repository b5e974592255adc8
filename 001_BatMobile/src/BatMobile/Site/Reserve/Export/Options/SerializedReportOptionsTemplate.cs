/*
 * A ReportOptionsTemplateModel subclass saved in its own standard table. It adds only fixed string
 * ids for the per-report option templates and two constructors that pass through to the base.
 */
using BatMobile.Database;
using System;

namespace BatMobile.Site.Reserve.Export.Options
{
    [DatabaseTable(DatabaseTableType.Standard)]
    [Serializable]
    public class SerializedReportOptionsTemplate : ReportOptionsTemplateModel
    {
        // Les identifiants des modèles sont stockés statiquement 
        public static readonly string ID_Reserves = "SerializedReportOptionsTemplate_Reserves";
        /// <summary>
        /// Each read-only id names one report's template.
        /// </summary>
        public static readonly string ID_FicheReserves = "SerializedReportOptionsTemplate_FicheReserves";
        public static readonly string ID_PVDelivery = "SerializedReportOptionsTemplate_PVDelivery";
        public static readonly string ID_PVDeliveryAnticipated = "SerializedReportOptionsTemplate_PVDelivery_Anticipated";
        public static readonly string ID_PVDeliveryCommonParts = "SerializedReportOptionsTemplate_PVDeliveryCommonParts";
        public static readonly string ID_PVKeys = "SerializedReportOptionsTemplate_PVKeys";
        public static readonly string ID_PVKeysCommonParts = "SerializedReportOptionsTemplate_PVKeysCommonParts";
        public static readonly string ID_PVKeysPsla = "SerializedReportOptionsTemplate_PVKeysPsla";
        public static readonly string ID_PVReception = "SerializedReportOptionsTemplate_PVReception";
        public static readonly string ID_PVReceptionLot = "SerializedReportOptionsTemplate_PVReceptionLot";

        /// <summary>
        /// Leaves type defaults, as the base parameterless constructor does.
        /// </summary>
        public SerializedReportOptionsTemplate()
            : base()
        {
        }

        /// <summary>
        /// Constructing with one of the ids above applies the full default set from the base id
        /// constructor.
        /// </summary>
        public SerializedReportOptionsTemplate(string id)
            : base(id)
        {
        }
    }
}
