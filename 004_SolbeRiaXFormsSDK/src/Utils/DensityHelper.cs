/*
 * Converts between device-independent units and pixels by multiplying or dividing by the main
 * display's density, which is read afresh on every call.
 */
using System;
using Xamarin.Essentials;

namespace SolbeRia.XForms.SDK.Utils
{
    /// <summary>
    /// Conversions between device-independent units and the screen's pixels.
    /// </summary>
    public static class DensityHelper
    {
        public static float DensityAsFloat => (float)DeviceDisplay.MainDisplayInfo.Density;

        /// <summary>
        /// Whole pixels, rounded.
        /// </summary>
        public static int ToPhysicalPixel(this double value) => (int)Math.Round(value * DeviceDisplay.MainDisplayInfo.Density);

        /// <summary>
        /// Unlike the double overload, this one keeps the fraction: 1.5f at density 3 gives 4.5f,
        /// not 5.
        /// </summary>
        public static float ToPhysicalPixel(this float value) => value * DensityAsFloat;

        public static double ToVirtualPixel(this double value) => value / DeviceDisplay.MainDisplayInfo.Density;

        /// <summary>
        /// Dividing by the same density undoes ToPhysicalPixel: 4.5f at density 3 gives 1.5f back.
        /// </summary>
        public static float ToVirtualPixel(this float value) => value / DensityAsFloat;
    }
}
