/*
 * Hands a set of export job ids to one site's "ged" export route. PutJobsToGedAsync wraps the ids
 * in a JobsToGedDto and converts it with JObject.FromObject's default serializer rather than the
 * shared one. It then sends the result through AddAsync.
 */
using System.Collections.Generic;
using BatMobile.SDK.Utils;
using System.Threading.Tasks;
using BatMobile.Site.GED.Import;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.Export
{
    public class JobsToGedService : ElementsServiceBase
    {
        protected string _siteId;

        protected override string RelativeUrl => UrlBuilder.Combine("/exportservices/", "ged", _siteId);

        public JobsToGedService(string siteId)
        {
            _siteId = siteId;
        }

        public async Task<JobsToGedResultDto> PutJobsToGedAsync(IEnumerable<string> exportJobIds)
        {
            return await AddAsync<JobsToGedResultDto>(JObject.FromObject(new JobsToGedDto(exportJobIds)));
        }
    }
}
