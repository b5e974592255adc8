/*
 * Xamarin.Essentials permission that asks for READ_MEDIA_IMAGES and READ_MEDIA_VIDEO, both as
 * runtime permissions. The base class checks and requests whatever this list returns.
 */
using System.Collections.Generic;
using BatMobile.Services;

namespace BatMobile.Droid.SDK
{
    public class ReadImagesVideoPermission : Xamarin.Essentials.Permissions.BasePlatformPermission, IReadImagesVideoPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                // Built fresh on each read of the property.
                var permissions = new List<(string androidPermission, bool isRuntime)>();
                permissions.Add((Android.Manifest.Permission.ReadMediaImages, true));
                permissions.Add((Android.Manifest.Permission.ReadMediaVideo, true));
                return permissions.ToArray();
            }
        }
    }
}
