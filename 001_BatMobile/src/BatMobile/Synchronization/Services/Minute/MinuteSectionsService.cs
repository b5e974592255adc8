/*
 * Updates one section of a site minute. UpdateSectionAsync serializes the section DTO with the
 * shared serializer and commits it under its SectionId on the sections route, typing the reply as
 * MinuteMultiSection.
 */
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Skeleton;
using BatMobile.SDK.Utils;
using Newtonsoft.Json.Linq;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Synchronization.Services.Minute
{
    public class MinuteSectionsService : MinuteSectionsServiceBase
    {
        public MinuteSectionsService(string siteId, string siteMinuteId) : base(siteId, siteMinuteId)
        {
        }

        public async Task UpdateSectionAsync(MinuteSectionDto sectionDto)
        {
            await CommitAsync<MinuteMultiSection>(sectionDto.SectionId, JObject.FromObject(sectionDto, SerializerProvider.GetSerializer().Serializer));
        }
    }
}
