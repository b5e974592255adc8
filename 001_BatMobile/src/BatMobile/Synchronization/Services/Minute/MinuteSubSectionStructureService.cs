/*
 * Posts changes to one sub-section's structure, serializing the changes DTO with the shared
 * serializer.
 */
using System.Threading.Tasks;
using BatMobile.Skeleton;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.SDK.Utils;
using Newtonsoft.Json.Linq;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Synchronization.Services.Minute
{
    public class MinuteSubSectionStructureService : MinuteSubSectionServiceBase
    {
        /// <summary>
        /// UpdateStructureAsync appends "update" to this route, so posts land below the structure
        /// segment rather than on it.
        /// </summary>
        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, "/structure");
        public MinuteSubSectionStructureService(string siteId, string siteMinuteId, string minuteSectionId, string minuteSubSectionId)
            : base(siteId, siteMinuteId, minuteSectionId, minuteSubSectionId)
        {
        }

        public async Task UpdateStructureAsync(SubSectionStructureChangesDto structureDto)
        {
            await PostAsync<JObject>(JObject.FromObject(structureDto, SerializerProvider.GetSerializer().Serializer),
                UrlBuilder.Combine(RelativeUrl, "update"));
        }
    }
}
