/*
 * Fetches the version-control document for the application version and returns a code. The code is
 * -1 when the app is below the minimum version, 1 when it is above the maximum, 2 when the minimum
 * is missing or cannot be parsed, and 0 otherwise. Only the major and minor parts are compared.
 */
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Synchronization.VersionController
{
    public static class SynchronizationVersionController
    {
        public static async Task<int> CanISynchronize(Version applicationVersion)
        {
            var versionControllerService = new VersionControllerService(ApplicationServices.Session.Space.SourceId);
            var versionDoc = await versionControllerService.GetVersionControllerAsync(applicationVersion.ToString()).NoSync();

            string? minTokenVersion = versionDoc.SelectToken("minVersion")?.Value<string>();
            string? maxTokenVersion = versionDoc.SelectToken("maxVersion")?.Value<string>();

            if (System.Version.TryParse(minTokenVersion, out var remoteMinVersion))
            {
                // True when the app major is lower, or the majors are equal and the app minor is
                // lower. For example, app 2.3 against min 2.5 gives -1, while app 2.5.0 against
                // min 2.5.9 passes because build numbers are ignored.
                if (applicationVersion.Major <= remoteMinVersion.Major && (remoteMinVersion.Major != applicationVersion.Major || remoteMinVersion.Minor > applicationVersion.Minor))
                {
                    return -1;
                }
            } else
            {
                // The maximum is not checked in this case.
                return 2;
            }

            // A missing or unparsable maximum skips the upper check, so the result is 0.
            if (System.Version.TryParse(maxTokenVersion, out var remoteMaxVersion))
            {
                // App 3.1 against max 3.0 gives 1, while app 3.0.5 against max 3.0 does not.
                if (applicationVersion.Major >= remoteMaxVersion.Major && (applicationVersion.Major != remoteMaxVersion.Major || applicationVersion.Minor > remoteMaxVersion.Minor))
                {
                    return 1;
                }
            }

            return 0;
        }
    }
}
