/*
 * Bearer configuration for an explicit host; the service argument becomes the root path that
 * CreateUriBuilder puts before every service path.
 */
namespace BatMobile.CouchDB.Connection
{
	public class SpecificOAuth2ClientConfig : OAuth2ClientConfig
	{
		protected readonly string _host;
		protected readonly string _rootPath;

		protected override string Host => _host;
		protected override string RootPath => _rootPath;

		public SpecificOAuth2ClientConfig(string host, string service, string accessToken) : base(accessToken)
		{
			_host = host;
			_rootPath = service;
		}
	}
}
