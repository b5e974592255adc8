/*
 * Base for the client configurations. Each subclass supplies its own authorization header, and
 * CreateUriBuilder builds the request URI from Host and RootPath. By default these come from the
 * ServerSettings loaded in the constructor, and subclasses can override either the settings or the
 * two properties.
 */
using System;
using System.Net.Http.Headers;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Synchronization;
using ResourceDownloader = SolbeRia.PCL.ResourceBringer.ResourceDownloader;

namespace BatMobile.CouchDB.Connection
{
	public abstract class ClientConfigBase : IClientConfig, ResourceDownloader.ICredentials
	{
		protected ServerSettings _serverSettings;

		public ClientConfigBase()
		{
			// GetDefaultServerSettings is virtual and called here, so an override runs before the
			// derived class's constructor has set any of its fields.
			_serverSettings = GetDefaultServerSettings();
		}
		
		public abstract void ApplyHeaders(HttpRequestHeaders headers);

		protected virtual string Host => _serverSettings.DefaultHostApi;

		protected virtual string RootPath => _serverSettings.DefaultWebServiceName;

		protected virtual ServerSettings GetDefaultServerSettings()
			=> new();

		public virtual UriBuilder CreateUriBuilder(string service) => new UriBuilder(Host)
		{
			Path = UrlBuilder.Combine(RootPath,service),
		};
	}
}
