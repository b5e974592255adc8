// Replaces Xamarin.Essentials' VersionTracking (package Xamarin.Essentials, whose served build throws here): the running app's version.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static string CurrentVersion => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version?.ToString();
    }
}
