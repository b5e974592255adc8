using System;
using BatMobile.Host.Platform;
using Xamarin.Forms;

namespace BatMobile.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            HostForms.Init();
            HostForms.MainLoop.Invoke(() => Console.WriteLine($"platform: {Device.RuntimePlatform}"));
        }
    }
}
