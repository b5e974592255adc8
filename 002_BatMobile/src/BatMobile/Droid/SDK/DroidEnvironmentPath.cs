/*
 * Returns the absolute path of Android's shared public directory for the given folder type, such
 * as Environment.DirectoryDownloads.
 */
using Android.OS;
using BatMobile.SDK.Utils;
using System;

namespace BatMobile.Droid.SDK
{
    public class DroidEnvironmentPath : IEnvironmentPath
    {
        public string GetExternalFolderPath(string folderName)
        {
            var public_path = Android.OS.Environment.GetExternalStoragePublicDirectory(folderName);

            return public_path.AbsolutePath;
        }
    }
}
