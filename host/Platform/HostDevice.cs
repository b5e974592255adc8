// Stand-in for Android's device information (what Forms.Init sets on a phone): a phone screen in
// portrait, and the system resources (styles) that Application asks DependencyService for.
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.Host.Platform
{
    public class HostDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(360, 780);

        public override double ScalingFactor => 3;
    }

    public class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Does, on this machine, what Forms.Init does on Android: platform services on a main loop,
    /// device information (also given to Xamarin.Essentials, as its Platform.Init does), the phone
    /// idiom and the system resources.
    /// </summary>
    public static class HostForms
    {
        public static MainLoop MainLoop { get; private set; }

        public static void Init()
        {
            if (MainLoop != null)
            {
                return;
            }
            MainLoop = new MainLoop();
            Device.PlatformServices = new HostPlatformServices(MainLoop);
            Device.Info = new HostDeviceInfo();
            DeviceDisplay.MainDisplayInfo = new DisplayInfo(Device.Info.PixelScreenSize.Width, Device.Info.PixelScreenSize.Height, Device.Info.ScalingFactor, DisplayOrientation.Portrait);
            // The phone runs Android 13.
            Xamarin.Essentials.DeviceInfo.Version = new System.Version(13, 0);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
        }
    }
}
