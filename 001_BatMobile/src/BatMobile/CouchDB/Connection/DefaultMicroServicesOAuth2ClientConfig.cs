/*
 * An OAuth2 bearer configuration whose default host and root path come from
 * MicroServicesServerSettings.
 */
using BatMobile.Licenses;
using BatMobile.Skeleton.Synchronization;

namespace BatMobile.CouchDB.Connection
{
	public class DefaultMicroServicesOAuth2ClientConfig:DefaultOAuth2ClientConfig
	{
		protected override ServerSettings GetDefaultServerSettings()
			=> new MicroServicesServerSettings();
	}
}
