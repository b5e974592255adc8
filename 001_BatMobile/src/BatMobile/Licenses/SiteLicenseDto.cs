/*
 * Ties a project id to its optional end date inside a module license; a C-type license counts as
 * valid only when this end date is set.
 */
using System;
using Newtonsoft.Json;

namespace BatMobile.Licenses
{
    [Serializable]
    public class SiteLicenseDto
    {
        [JsonProperty("projectId")]
        public string SiteId { get; set; }

        [JsonProperty("end")]
        public DateTime? ExpirationDate { get; set; }
    }
}
