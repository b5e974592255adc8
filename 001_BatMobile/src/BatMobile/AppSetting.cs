/*
 * Names each application setting as an enum member, covering app identity, web site and support
 * addresses, default API hosts, server metadata and contact values.
 */
namespace BatMobile
{
	public enum AppSetting
	{
		AppId,
		Name,
		ProductName,
		AppScheme,
		WebSiteAlias,
		WebSite,
		WebContext,
		PrivacyPolicyUrl,
		OnlineSupportUrl,
		DefaultHostApi,
		MicroServicesDefaultHostApi,
		NotesServicesDefaultHostApi,
		SupportUploadUrl,
		SupportDownloadUrl,
		DefaultServerMetadataObvobex,
		DefaultServerMetadataAuth,
		DefaultServerMetadataWebApp,
		WebAppUrl,
		LicencesAppUrl,
		ContactMail,
		LormevikMail,
		LormevikKey,
        AppCenterId
	}
}
