/*
 * Sends assignation metadata changes for one minute section. The route appends "metadata" to the
 * section infos route, and UpdateMetadataAsync commits the changes under the DTO's SubSectionId.
 */
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Skeleton;
using BatMobile.SDK.Utils;
using Newtonsoft.Json.Linq;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Synchronization.Services.Minute
{
    public class MinuteAssignationMetadataService : MinuteInfosServiceBase
    {
        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, "metadata");
        /// <summary>
        /// Commits use the same route as ItemRelativeUrl, with no separate commit segment.
        /// </summary>
        protected override string CommitRelativeUrl => ItemRelativeUrl;

        public MinuteAssignationMetadataService(string siteId, string siteMinuteId, string minuteSectionId)
            : base(siteId, siteMinuteId, minuteSectionId)
        {
        }
        
        public async Task UpdateMetadataAsync(AssignationMetadataChangesDto metadataChangesDto)
        {
            await CommitAsync<JObject>(metadataChangesDto.SubSectionId, JObject.FromObject(metadataChangesDto, SerializerProvider.GetSerializer().Serializer));
        }
    }
}
