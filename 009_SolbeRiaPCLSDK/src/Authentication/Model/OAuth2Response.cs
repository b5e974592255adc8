using Newtonsoft.Json;

namespace SolbeRia.PCL.SDK.Authentication.Model
{
    /// <summary>
    /// Reply of the OAuth2 server: the tokens, or the error and its description.
    /// </summary>
    public class OAuth2Response
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }
    }
}
