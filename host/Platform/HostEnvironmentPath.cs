// Stand-in for the Android head's DroidEnvironmentPath (002 Droid/SDK): the device's public folders
// (Download, Documents, ...) are folders of that name under the app's storage root.
using System.IO;
using BatMobile.SDK.Utils;

namespace BatMobile.Host.Platform
{
    public class HostEnvironmentPath : IEnvironmentPath
    {
        public string GetExternalFolderPath(string folderName) => Path.Combine(PCLStorage.FileSystem.Current.LocalStorage.Path, folderName);
    }
}
