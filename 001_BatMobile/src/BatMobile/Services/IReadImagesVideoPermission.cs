/*
 * Checks or requests the permission to read images and videos, returning its Xamarin.Essentials
 * status.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BatMobile.Services
{
    public interface IReadImagesVideoPermission
    {
        Task<PermissionStatus> CheckStatusAsync();
        Task<PermissionStatus> RequestAsync();
    }
}
