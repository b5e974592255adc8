// Replaces Xamarin.Essentials' Browser (package Xamarin.Essentials, whose served build throws here): hands the address to the platform as Device.OpenUri does.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task<bool> OpenAsync(Uri uri)
        {
            Device.OpenUri(uri);
            return Task.FromResult(true);
        }
    }
}
