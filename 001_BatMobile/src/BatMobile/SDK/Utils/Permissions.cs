/*
 * Asks the user for runtime permissions through Xamarin.Essentials and reports whether they were
 * granted. Each request checks the current status first and prompts only when it is not already
 * Granted. Any final status other than Granted or Unknown shows the "access not granted" message
 * before returning false. External storage takes one path on Android 13 and later and another path
 * everywhere else.
 */
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.Wording;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.SDK.Utils
{
    public static class Permissions
    {
        private static async Task<bool> Android13AskExternalStoragePermissionAsync()
        {
            // The service is resolved from DependencyService on each call, and nothing here
            // catches its exceptions, so they reach the caller instead of becoming a message.
            var readImagesVideoPermission = DependencyService.Get<IReadImagesVideoPermission>();
            var permission = await readImagesVideoPermission.CheckStatusAsync();
            if (permission != PermissionStatus.Granted)
                permission = await readImagesVideoPermission.RequestAsync();

            if(permission == PermissionStatus.Granted)
                return true;

            // An Unknown status returns false without any message; every other refused status,
            // such as Denied, warns the user first.
            if (!permission.Equals(PermissionStatus.Unknown))
                await Skeleton.ApplicationServices.Messager.MessageAsync(Wording.Skeleton.accessNotGranted,
                                                                         Wording.Skeleton.permissionNotGranted,
                                                                         Wording.Skeleton.ok);
            return false;
        }

        public static async Task<bool> RequestPermission<TPermission>()
            where TPermission : Xamarin.Essentials.Permissions.BasePermission, new()
        {
            try
            {
                var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<TPermission>();

                if (status != PermissionStatus.Granted)
                    status = await Xamarin.Essentials.Permissions.RequestAsync<TPermission>();

                if (status == PermissionStatus.Granted)
                    return true;

                if (!status.Equals(PermissionStatus.Unknown))
                    await Skeleton.ApplicationServices.Messager.MessageAsync(Wording.Skeleton.accessNotGranted,
                                                                             Wording.Skeleton.permissionNotGranted,
                                                                             Wording.Skeleton.ok);
            }
            catch (System.Exception)
            {
                // Any exception thrown while checking or requesting ends up here: the user sees
                // the permission error message and the method falls through to return false.
                await Skeleton.ApplicationServices.Messager.MessageAsync(Wording.Skeleton.accessNotGranted,
                                                                         Wording.Skeleton.permissionError,
                                                                         Wording.Skeleton.ok);
            }

            return false;
        }

        /// <summary>
        /// Example: Android 13 goes through the platform's images and videos permission. Android 12
        /// and other platforms ask StorageRead first and then StorageWrite, but StorageWrite is
        /// asked only if StorageRead was granted, because &amp;&amp; stops at the first false.
        /// </summary>
        public static async Task<bool> RequestExternalStoragePermission() =>
            Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android &&
            Xamarin.Essentials.DeviceInfo.Version.Major >= 13
                ? await Android13AskExternalStoragePermissionAsync()
                : await RequestPermission<Xamarin.Essentials.Permissions.StorageRead>() &&
                  await RequestPermission<Xamarin.Essentials.Permissions.StorageWrite>();

        public static async Task<bool> RequestCameraPermission() =>
            await RequestPermission<Xamarin.Essentials.Permissions.Camera>();
    }
}
