/*
 * Holds the per-document results list from a bulk operation response.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BatMobile.Skeleton.Synchronization.Dto
{
    public class BulkResponse
    {
        [JsonProperty("responses")]
        public List<BulkDocumentOperationResult> Responses { get; set; }
    }
}
