using Xamarin.Essentials;

namespace BatMobile.SDK.Utils
{
    public static class UpdateInfosHelper
    {
        /// <summary>
        /// Track must run before the flags are read. An update is classified by the first raised
        /// component. A major raise gives Updated | Major, minor gives Updated | Minor,
        /// and build gives Updated | Patch. For example, 2.3.1 to 2.4.0 gives Updated | Minor.
        /// Downgrades, revision-only changes and unparsable versions give None.
        /// </summary>
        public static UpdateOptions CheckNewVersion()
        {
            VersionTracking.Track();

            if (VersionTracking.IsFirstLaunchEver)
            {
                return UpdateOptions.FirstLaunchEver;
            }

            if (VersionTracking.IsFirstLaunchForCurrentVersion)
            {
                if (System.Version.TryParse(VersionTracking.CurrentVersion, out System.Version currentVersion) && System.Version.TryParse(VersionTracking.PreviousVersion, out System.Version previousVersion))
                {
                    if (currentVersion.Major > previousVersion.Major)
                    {
                        return UpdateOptions.Updated | UpdateOptions.Major;
                    }

                    if (currentVersion.Major == previousVersion.Major && currentVersion.Minor > previousVersion.Minor)
                    {
                        return UpdateOptions.Updated | UpdateOptions.Minor;
                    }

                    if (currentVersion.Major == previousVersion.Major && currentVersion.Minor == previousVersion.Minor && currentVersion.Build > previousVersion.Build)
                    {
                        return UpdateOptions.Updated | UpdateOptions.Patch;
                    }
                }
            }

            return UpdateOptions.None;
        }
    }
}
