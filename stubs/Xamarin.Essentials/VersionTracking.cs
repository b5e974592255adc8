// Replaces Xamarin.Essentials' VersionTracking (package Xamarin.Essentials, whose served build throws here): the versions the app has run as, kept in a file of the app data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Keeps the versions the app has run as, one a line, in the app data folder.
    /// </summary>
    public static class VersionTracking
    {
        private static List<string> _versions;

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "VersionTracking.txt");

        public static bool IsFirstLaunchEver { get; private set; }
        public static bool IsFirstLaunchForCurrentVersion { get; private set; }
        public static string CurrentVersion => AppInfo.VersionString;
        public static string PreviousVersion => _versions?.LastOrDefault(v => v != CurrentVersion);

        public static void Track()
        {
            if (_versions != null)
                return;
            _versions = File.Exists(FilePath) ? File.ReadAllLines(FilePath).ToList() : new List<string>();
            IsFirstLaunchEver = _versions.Count == 0;
            IsFirstLaunchForCurrentVersion = !_versions.Contains(CurrentVersion);
            if (IsFirstLaunchForCurrentVersion)
            {
                Directory.CreateDirectory(FileSystem.AppDataDirectory);
                File.WriteAllLines(FilePath, _versions.Concat(new[] { CurrentVersion }));
            }
        }
    }
}
