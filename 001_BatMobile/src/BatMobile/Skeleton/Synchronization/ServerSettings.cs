
/*
 * Provides the API host from application settings and a fixed web service name.
 */
namespace BatMobile.Skeleton.Synchronization
{
    public class ServerSettings
    {
        public virtual string DefaultHostApi => AppSettingsManager.Settings[AppSetting.DefaultHostApi];

        public virtual string DefaultWebServiceName => "webservices";
    }
}
