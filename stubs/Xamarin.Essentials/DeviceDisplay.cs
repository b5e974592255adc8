// Replaces Xamarin.Essentials' DeviceDisplay (package Xamarin.Essentials, whose served build throws here): the screen that the platform (here the start) describes.
using System;

namespace Xamarin.Essentials
{
    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        /// <summary>In pixels.</summary>
        public double Width { get; }
        /// <summary>In pixels.</summary>
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        private static DisplayInfo _mainDisplayInfo;

        public static event EventHandler MainDisplayInfoChanged;

        /// <summary>Set by the platform when the screen is known or changes.</summary>
        public static DisplayInfo MainDisplayInfo
        {
            get => _mainDisplayInfo;
            set
            {
                _mainDisplayInfo = value;
                MainDisplayInfoChanged?.Invoke(null, EventArgs.Empty);
            }
        }
    }
}
