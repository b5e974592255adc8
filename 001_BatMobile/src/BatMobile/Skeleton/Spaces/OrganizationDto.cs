/*
 * Holds an organization's id, name and customer id, read from lowercase JSON keys.
 */
using System;
using Newtonsoft.Json;

namespace BatMobile.Skeleton.Spaces
{
	[Serializable]
	public class OrganizationDto
	{
		[JsonProperty("id")]
		public string Id { get; set; }
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("customerId")]
		public string CustomerId { get; set; }
	}
}
