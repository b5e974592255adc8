/*
 * Describes one module license with its type, optional end date, back-office flag and per-site
 * entries. After JSON deserialization a null Sites is replaced with an empty list, so site lookups
 * can skip a null check.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BatMobile.Licenses.Dto;
using Newtonsoft.Json;

namespace BatMobile.Licenses
{
    [Serializable]
    public class ModuleLicenseDto
    {
        [JsonProperty("name")]
        public LicenseModule Module { get; set; }

        [JsonProperty("type")]
        public LicenseType Type { get; set; }

        [JsonProperty("end")]
        public DateTime? ExpirationDate { get; set; }

        [JsonProperty("BO")]
        public bool BackOffice { get; set; }

        [JsonProperty("projects")]
        public List<SiteLicenseDto> Sites { get; set; }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            Sites = Sites ?? new List<SiteLicenseDto>();
        }
    }
}
