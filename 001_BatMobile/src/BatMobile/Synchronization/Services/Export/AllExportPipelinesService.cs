/*
 * Fetches every export pipeline from the "pipelines" route as raw JSON tokens. Each token is then
 * deserialized into an ExportPipelineDto with the shared serializer.
 */
using System.Linq;
using BatMobile.Skeleton.Spaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Export.Jobs;
using BatMobile.Skeleton;
using BatMobile.SDK.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Synchronization.Services.Export
{
    public class AllExportPipelinesService : SpacedService
    {
        protected static readonly string PIPELINES = "pipelines";
        protected override string RelativeUrl => UrlBuilder.Combine("/exportservices/", PIPELINES);

        public async Task<IEnumerable<ExportPipelineDto>> GetPipelinesAsync()
        {
            IEnumerable<JToken> tokenList = await GetAsync<IEnumerable<JToken>>();
            // ToList runs the projection before the method returns, so each token's reader is
            // created and disposed here rather than when the caller enumerates.
            return tokenList.Select(token =>
            {
                using (JsonReader reader = token.CreateReader())
                {
                    try
                    {
                        return SerializerProvider.GetSerializer().Serializer.Deserialize<ExportPipelineDto>(reader);
                    }
                    catch (JsonSerializationException)
                    {
                        // A token the serializer rejects becomes a null entry instead of failing
                        // the whole list, so callers can get nulls. The count and order still
                        // match the tokens, and other exception types propagate.
                        return null;
                    }
                }
            }).ToList();
        }

        public AllExportPipelinesService() : base(null)
        {
        }
    }
}
