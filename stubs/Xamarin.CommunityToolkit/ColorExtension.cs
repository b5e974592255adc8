// Replaces Xamarin.CommunityToolkit's color extensions (package Xamarin.CommunityToolkit).
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class ColorExtension
    {
        public static Color WithAlpha(this Color baseColor, double newAlpha) => new Color(baseColor.R, baseColor.G, baseColor.B, newAlpha);
    }
}
