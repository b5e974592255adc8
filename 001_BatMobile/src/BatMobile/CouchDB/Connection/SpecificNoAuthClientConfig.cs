/*
 * Builds URIs from a host and root path given by the caller instead of the values from the server
 * settings.
 */
namespace BatMobile.CouchDB.Connection
{
	public class SpecificNoAuthClientConfig : DefaultNoAuthClientConfig
	{
		protected readonly string _host;
		protected readonly string _rootPath;

		protected override string Host => _host;
		protected override string RootPath => _rootPath;

		public SpecificNoAuthClientConfig(string host, string rootPath)
		{
			_host = host;
			_rootPath = rootPath;
		}
	}
}
