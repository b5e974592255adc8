// Replaces Xamarin.Essentials' Map and Placemark (package Xamarin.Essentials, whose served build throws here): opens a maps search of the address with the system's handler.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Placemark
    {
        public string PostalCode { get; set; }
        public string Locality { get; set; }
        public string Thoroughfare { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Placemark placemark)
        {
            var address = string.Join(" ", new[] { placemark.Thoroughfare, placemark.PostalCode, placemark.Locality }.Where(p => !string.IsNullOrWhiteSpace(p)));
            return Launcher.OpenAsync("https://maps.google.com/maps?q=" + Uri.EscapeDataString(address));
        }
    }
}
