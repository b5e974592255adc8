/*
 * Pairs an OBVOBEX site identifier with an optional end date; ObvobexLicensesHelper treats a null
 * end as no expiry.
 */
using System;
using Newtonsoft.Json;

namespace BatMobile.Licenses.Dto
{
    [Serializable]
    public class ChantierObvobexLicenceDto
    {
        [JsonProperty("id")]
        public string ChantierId { get; set; }

        [JsonProperty("end")]
        public DateTime? ExpirationDate { get; set; }
    }
}
