/*
 * Calls the licenses microservice to request a slot for one device by PUTting the request as JSON.
 * The response is deserialized into a result naming the device, the user and whether access is
 * authorized.
 */
using System.Threading.Tasks;
using BatMobile.CouchDB;
using BatMobile.CouchDB.Connection;
using BatMobile.Licenses.Device;
using BatMobile.SDK.Utils;
using BatMobile.Synchronization.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BatMobile.Licenses.Device
{
	/// <summary>
	/// The JSON property names are camelCase, matching the service's response fields.
	/// </summary>
	[System.Serializable]
	public class RequestSlotResultDto
    {
        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("isAuthorized")]
        public bool IsAuthorized { get; set; }
    }

    public class RequestSlotService : ServiceBase
    {
        private static readonly string MY_DEVICES = "mydevices";
        private static readonly string REQUEST_SLOT = "requestslot";

        protected string _deviceId;

        /// <summary>
        /// Built from the segments microservice-licenses, mydevices, the device id and requestslot,
        /// in that order. The device id is part of the path, so each service instance targets one
        /// device.
        /// </summary>
        protected override string RelativeUrl => UrlBuilder.Combine("microservice-licenses", MY_DEVICES, _deviceId, REQUEST_SLOT);

        public RequestSlotService(string deviceId) : base(new DefaultMicroServicesOAuth2ClientConfig())
        {
            _deviceId = deviceId;
        }

        public async Task<RequestSlotResultDto> RequestSlotAsync(RequestSlotDto requestSlotDto)
        {
            // The DTO is converted to a JObject and sent as the PUT body. The typed response is
            // awaited and returned.
            return await PutAsync<RequestSlotResultDto>(JObject.FromObject(requestSlotDto));
		}
    }
}
