// Stand-in for the Android head's SystemSettingsService (002 Droid/SDK): no system settings screen
// here, so opening it is printed.
using System;
using BatMobile.SDK.Utils;

namespace BatMobile.Host.Platform
{
    public class HostSystemSettingsService : ISystemSettingsService
    {
        public void OpenSystemSettings() => Console.WriteLine("open: the app's system settings");
    }
}
