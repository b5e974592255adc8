/*
 * Extends ICredentials with a way to build a URI for a named service.
 */
using SolbeRia.PCL.ResourceBringer.ResourceDownloader;
using System;

namespace BatMobile.CouchDB.Connection
{
	public interface IClientConfig : ICredentials
	{
		UriBuilder CreateUriBuilder(string service);
	}
}
