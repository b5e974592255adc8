/*
 * Reports whether the device has a flashlight.
 */
namespace BatMobile.SDK.Utils
{
    public interface ICameraHelper
    {
        bool HasFlashlight();
    }
}
