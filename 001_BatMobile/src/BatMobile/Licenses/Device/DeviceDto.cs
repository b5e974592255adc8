/*
 * Describes a device's identity, hardware and operating system for JSON, with memory and free disk
 * space held as byte counts in 64-bit longs.
 */
using System;
using Newtonsoft.Json;

namespace BatMobile.Licenses.Device
{
	[Serializable]
	public class DeviceDto
	{
		[JsonProperty("id")]
		public string Id { get; set; }
		[JsonProperty("model")]
		public string Model { get; set; }
		[JsonProperty("manufacturer")]
		public string Manufacturer { get; set; }
		[JsonProperty("cpu")]
		public string Cpu { get; set; }
		[JsonProperty("ramByte")]
		public long RamByte { get; set; }
		[JsonProperty("availableDiskSpaceByte")]
		public long AvailableDiskSpaceByte { get; set; }
		[JsonProperty("os")]
		public string OS { get; set; }
		[JsonProperty("osVersion")]
		public string OSVersion { get; set; }

		public DeviceDto() { }

		/// <summary>
		/// Sets only the identifier; the other fields keep their defaults, so strings stay null and
		/// both byte counts stay zero.
		/// </summary>
		public DeviceDto(string deviceId)
		{
			Id = deviceId;
		}
	}
}
