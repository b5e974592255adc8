/*
 * Uses a token given by the caller, which overwrites the one the base constructor read.
 */
namespace BatMobile.CouchDB.Connection
{
	public class OAuth2ClientConfig : DefaultOAuth2ClientConfig
	{
		public OAuth2ClientConfig(string accessToken)
		{
			_token = accessToken;
		}
	}
}
