
/*
 * Supplies server metadata whose three URLs are read from application settings on each access
 * instead of being stored, overriding the base record's settable properties.
 */
namespace BatMobile.Skeleton.Synchronization
{
    public class DefaultServerMetadata : ServerMetadata
    {
        public override string ObvobexUrl => AppSettingsManager.Settings[AppSetting.DefaultServerMetadataObvobex];

        public override string AuthenticationUrl => AppSettingsManager.Settings[AppSetting.DefaultServerMetadataAuth];

        public override string BelneRelWebUrl => AppSettingsManager.Settings[AppSetting.DefaultServerMetadataWebApp];
    }
}
