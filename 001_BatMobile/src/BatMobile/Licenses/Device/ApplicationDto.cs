using System;
using BatMobile.Licenses.Dto;
using Newtonsoft.Json;

namespace BatMobile.Licenses.Device
{
	[Serializable]
	public class ApplicationDto
	{
		/// <summary>
		/// This is serialised under "name" using the BelneRelApplication enum.
		/// </summary>
		[JsonProperty("name")]
		public BelneRelApplication Name { get; set; }
		[JsonProperty("version")]
		public string Version { get; set; }
    }
}
