/*
 * Carries a browser's name, version and user agent as a JSON object with lowercase camel-case
 * keys.
 */
using System;
using Newtonsoft.Json;

namespace BatMobile.Licenses.Device
{
	[Serializable]
	public class BrowserDto
	{
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("version")]
		public string Version { get; set; }
		[JsonProperty("userAgent")]
		public string UserAgent { get; set; }
    }
}
