/*
 * Reports whether the device declares the camera flash system feature, through the package manager
 * and without opening any camera.
 */
using Android.Content;
using Android.Hardware.Camera2;
using BatMobile.SDK.Utils;

namespace BatMobile.Droid.SDK
{
    public class CameraHelper : ICameraHelper
    {
        public bool HasFlashlight()
        {
            return Android.App.Application.Context.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureCameraFlash);
        }
    }
}
