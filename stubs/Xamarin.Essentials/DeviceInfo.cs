// Replaces Xamarin.Essentials' DeviceInfo, AppInfo and FileSystem (package Xamarin.Essentials, whose served build throws here): this machine and the running app, as the platform (here the start) describes them.
using System;
using System.IO;
using System.Reflection;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public sealed class DevicePlatform
    {
        private readonly string _name;

        private DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform(Device.Android);
        public static DevicePlatform iOS { get; } = new DevicePlatform(Device.iOS);

        public override string ToString() => _name;
    }

    public enum DeviceIdiom { Unknown, Phone, Tablet, Desktop }

    public static class DeviceInfo
    {
        /// <summary>The platform Xamarin.Forms runs as.</summary>
        public static DevicePlatform Platform => Device.RuntimePlatform == Device.iOS ? DevicePlatform.iOS : DevicePlatform.Android;

        public static DeviceIdiom Idiom => Device.Idiom == TargetIdiom.Tablet ? DeviceIdiom.Tablet : Device.Idiom == TargetIdiom.Phone ? DeviceIdiom.Phone : DeviceIdiom.Desktop;

        /// <summary>The system's version; set by the platform, which stands for a phone's system.</summary>
        public static Version Version { get; set; } = Environment.OSVersion.Version;

        public static string VersionString => Version.ToString();

        public static string Manufacturer { get; set; } = Environment.OSVersion.Platform.ToString();

        public static string Model { get; set; } = Environment.MachineName;
    }

    public static class AppInfo
    {
        /// <summary>The version of the program that runs.</summary>
        public static Version Version => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Version;

        public static string VersionString => Version.ToString(3);

        public static string BuildString => Version.Revision.ToString();

        /// <summary>Asks the platform for the app's settings page.</summary>
        public static void ShowSettingsUI() => Device.OpenUri(new Uri("app-settings:"));
    }

    public static class FileSystem
    {
        /// <summary>Set by the platform; the system's temporary folder until then.</summary>
        public static string CacheDirectory { get; set; } = Path.GetTempPath();

        /// <summary>Set by the platform; the user's application data folder until then.</summary>
        public static string AppDataDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    }
}
