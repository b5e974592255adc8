/*
 * Posts changes to one sub-section's elements, using a route that adds "elements" after the
 * sub-section id.
 */
using System.Threading.Tasks;
using BatMobile.Skeleton;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.SDK.Utils;
using Newtonsoft.Json.Linq;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Synchronization.Services.Minute
{
    public class MinuteSubSectionElementsService : MinuteSubSectionServiceBase
    {
        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, "elements");
        public MinuteSubSectionElementsService(string siteId, string siteMinuteId, string minuteSectionId, string minuteSubSectionId)
            : base(siteId, siteMinuteId, minuteSectionId, minuteSubSectionId)
        {
        }

        public async Task UpdateElementsAsync(SubSectionElementsChangesDto structureDto)
        {
            // The body goes to an explicit update route. With minute m1, section s1 and
            // sub-section b1, the segments run minutes, m1, sections, s1, subsections, b1,
            // elements, update.
            await PostAsync<JObject>(JObject.FromObject(structureDto, SerializerProvider.GetSerializer().Serializer),
                UrlBuilder.Combine(RelativeUrl, "update"));
        }
    }
}
