/*
 * Points server settings at the configured microservices host, with no default web service name.
 */
using BatMobile.Skeleton.Synchronization;

namespace BatMobile.Licenses
{
    public class MicroServicesServerSettings : ServerSettings
    {
        public override string DefaultHostApi => AppSettingsManager.Settings[AppSetting.MicroServicesDefaultHostApi, ""];
        public override string DefaultWebServiceName => string.Empty;
    }
}
