/*
 * Posts updated infos for one minute section to the section's "infos" route. UpdateInfosAsync
 * first converts the SiteMinuteInfos model into a SiteMinuteInfosDto, so the DTO, not the model,
 * sets the shape of the sent JSON.
 */
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Skeleton;
using Newtonsoft.Json.Linq;
using BatMobile.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Synchronization.Services.Minute
{
    public class MinuteInfosService : MinuteInfosServiceBase
    {
        public MinuteInfosService(string siteId, string siteMinuteId, string minuteSectionId)
            : base(siteId, siteMinuteId, minuteSectionId)
        {
        }

        public async Task UpdateInfosAsync(Site.CompteRendu.SiteMinuteInfos minuteInfos)
        {
            await PostAsync<JObject>(JObject.FromObject(SiteMinuteInfosDto.FromSiteMinuteInfos(minuteInfos), SerializerProvider.GetSerializer().Serializer));
        }
    }
}
