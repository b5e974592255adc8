/*
 * The JSON error body returned by the API, with its error code, reason text, numeric status and
 * the server state found under "infos".
 */
using BatMobile.Skeleton;
using Newtonsoft.Json;
using BatMobile.Skeleton.Save;

namespace BatMobile.CouchDB.Exceptions
{
	public class ApiErrorDto
	{
		[JsonProperty("error")]
		public string Error { get; set; }
		
		[JsonProperty("reason")]
		public string Reason { get; set; }
		
		[JsonProperty("status")]
		public int Status { get; set; }

		[JsonProperty("infos")]
		public SerializedServerState Infos { get; set; }
	}
}
