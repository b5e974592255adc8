/*
 * Basic authentication against a host and root path given by the caller; these replace the
 * server-settings defaults that CreateUriBuilder would otherwise use.
 */
namespace BatMobile.CouchDB.Connection
{
	public class SpecificBasicAuthClientConfig : BasicAuthClientConfig
	{
		protected readonly string _host;
		protected readonly string _rootPath;

		protected override string Host => _host;
		protected override string RootPath => _rootPath;
		
		public SpecificBasicAuthClientConfig(string username, string password, string host, string rootPath) : base(username, password)
		{
			_host = host;
			_rootPath = rootPath;
		}
	}
}
