// Stand-in for the Android head's CameraHelper (002 Droid/SDK): no camera here, so no flash.
using BatMobile.SDK.Utils;

namespace BatMobile.Host.Platform
{
    public class HostCameraHelper : ICameraHelper
    {
        public bool HasFlashlight() => false;
    }
}
