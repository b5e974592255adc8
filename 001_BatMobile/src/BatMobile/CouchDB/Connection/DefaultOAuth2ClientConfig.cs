/*
 * Sends a bearer token in the Authorization header. The token is copied from OAuth2Service's
 * current access token when the object is built and can be replaced later.
 */
using System.Net.Http.Headers;
using SolbeRia.PCL.SDK.Authentication;

namespace BatMobile.CouchDB.Connection
{
	public class DefaultOAuth2ClientConfig : ClientConfigBase, IOAuth2
	{
		protected string _token;

		public DefaultOAuth2ClientConfig()
		{
			_token = OAuth2Service.Instance.Tokens.AccessToken;
		}
		
		/// <summary>
		/// Only swaps the stored token; headers that were already applied keep the old token until
		/// ApplyHeaders runs again.
		/// </summary>
		public void UpdateAuthenticationHeader(string accessToken)
		{
			_token = accessToken;
		}
		
		public override void ApplyHeaders(HttpRequestHeaders headers)
		{
			headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
		}
	}
}
