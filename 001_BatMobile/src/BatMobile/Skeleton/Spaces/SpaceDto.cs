/*
 * Describes a space with its id, display name, source id, type and owning organization, mapped
 * from lowercase JSON keys.
 */
using System;
using Newtonsoft.Json;
using PCLStorage;

namespace BatMobile.Skeleton.Spaces
{
    [Serializable]
    public class SpaceDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("sourceId")]
        public string SourceId { get; set; }
        [JsonProperty("type")]
        public SpaceType Type { get; set; }
        [JsonProperty("organization")]
        public OrganizationDto Organization { get; set; }

		/// <summary>
		/// When IsDefault reports true, the type's default name is shown in place of the stored
		/// Name.
		/// </summary>
		public string GetName() => this.IsDefault() ? Type.GetDefaultTypeName() : Name;
	}
}
