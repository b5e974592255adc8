/*
 * Starts one of several reserve exports, chosen by the Report value given at construction.
 * RelativeUrl maps that value to a route under the export-services root. ExportAsync serializes
 * the options with the shared serializer, posts them through PostAsync and returns the started
 * export's ExportPipelineDto.
 */
using System.Threading.Tasks;
using BatMobile.Skeleton.Spaces;
using BatMobile.Site.Reserve.Export;
using BatMobile.Skeleton;
using BatMobile.Export.Options;
using BatMobile.Export.Jobs;
using BatMobile.SDK.Utils;
using Newtonsoft.Json.Linq;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Synchronization.Services.Export
{
    public class ReservesExportService : SpacedService, IExportService<ReserveExportsOptions>
    {
        private static readonly string PV_DELIVERY = "pvdelivery";
        private static readonly string PV_ANTICIPATED = "pvanticipated";
        private static readonly string PV_KEYS = "pvkeys";
        private static readonly string PV_KEYS_PSLA = "pvkeyspsla";
        private static readonly string PV_DELIVERY_COMMON_PARTS = "pvdeliverysyndic";
        private static readonly string PV_KEYS_COMMON_PARTS = "pvkeyssyndic";
        private static readonly string PV_RECEPTION = "pvreception";
        private static readonly string PV_RECEPTION_LOT = "pvreceptionlot";
        private static readonly string FORMS = "forms";

        /// <summary>
        /// Fixed for the lifetime of the instance, so a given service always targets one route;
        /// another report kind needs a new instance.
        /// </summary>
        private readonly Report _report;

        private readonly string _siteId;
        private readonly string _containerId;

        protected override string RelativeUrl
        {
            get
            {
                // Defect reports and forms use only the site id. The obvobex records also add the
                // container id. Reception records use the "opr" route with the site id only.
                switch (_report)
                {
                    case Report.RapportReserves: return UrlBuilder.Combine("/exportservices/", "/reserves", _siteId);
                    case Report.FicheReserve: return UrlBuilder.Combine("/exportservices/", "/reserves", FORMS, _siteId);
                    case Report.PVLivraison: return UrlBuilder.Combine("/exportservices/", "obvobex", PV_DELIVERY, _siteId, _containerId);
                    case Report.PVAnticipe: return UrlBuilder.Combine("/exportservices/", "obvobex", PV_ANTICIPATED, _siteId, _containerId);
                    // For example, PVCles with site "s1" and container "c1" combines the
                    // export-services root, "obvobex", "pvkeys", "s1" and "c1".
                    case Report.PVCles: return UrlBuilder.Combine("/exportservices/", "obvobex", PV_KEYS, _siteId, _containerId);
                    case Report.PVClesPsla: return UrlBuilder.Combine("/exportservices/", "obvobex", PV_KEYS_PSLA, _siteId, _containerId);
                    case Report.PVLivraisonSyndic:
                        return UrlBuilder.Combine("/exportservices/", "obvobex", PV_DELIVERY_COMMON_PARTS, _siteId, _containerId);
                    case Report.PVClesSyndic:
                        return UrlBuilder.Combine("/exportservices/", "obvobex", PV_KEYS_COMMON_PARTS, _siteId, _containerId);
                    case Report.PVReception:
                        return UrlBuilder.Combine("/exportservices/", "opr", PV_RECEPTION, _siteId);
					case Report.PVReceptionLot:
						return UrlBuilder.Combine("/exportservices/", "opr", PV_RECEPTION_LOT, _siteId);
					// A Report value without a case here gets an empty route, so a new report kind
					// also needs a case in this switch.
					default: return string.Empty;
                }
            }
        }

        /// <summary>
        /// containerId reaches the route only in the obvobex cases; the other reports ignore it.
        /// </summary>
        public ReservesExportService(Report report, string siteId, string containerId) : base(null)
        {
            _report = report;
            _siteId = siteId;
            _containerId = containerId;
        }

        /// <summary>
        /// The options go out as the shared serializer writes them; unlike the site minute exports,
        /// no "$type" property is added.
        /// </summary>
        public async Task<ExportPipelineDto> ExportAsync(ReserveExportsOptions options)
        {
            return await PostAsync<ExportPipelineDto>(JObject.FromObject(options,
                SerializerProvider.GetSerializer().Serializer));
        }
    }
}
