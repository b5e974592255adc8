// Stand-in for the Android head's ReadImagesVideoPermission (002 Droid/SDK): this machine has no
// runtime permissions, so reading images and videos is granted.
using System.Threading.Tasks;
using BatMobile.Services;
using Xamarin.Essentials;

namespace BatMobile.Host.Platform
{
    public class HostReadImagesVideoPermission : IReadImagesVideoPermission
    {
        public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

        public Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
    }
}
