/*
 * Writes a Xamarin.Forms color as "#" plus uppercase hex of packed ARGB, each channel scaled from
 * 0–1 to 0–255.
 */
namespace BatMobile.SDK.Utils
{
    using System;
    using Xamarin.Forms;

    public static class ColorToString
    {
        public static string ConvertToHex(Color c)
        {
            var hex = $"#{((UInt32)(c.A * 255) << 24 | (UInt32)(c.R * 255) << 16 | (UInt32)(c.G * 255) << 8 | (UInt32)(c.B * 255)):X}";
            return hex;
        }
    }
}
