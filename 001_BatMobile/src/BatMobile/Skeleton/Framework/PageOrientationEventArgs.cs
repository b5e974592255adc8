/*
 * Carries a page's orientation together with the width and height it was measured at, as read-only
 * event data set once by the constructor.
 */
using System;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Framework
{
    public class PageOrientationEventArgs : EventArgs
    {

        public PageOrientation Orientation { get; }

        public double Width { get; }

        public double Height { get; }

        public PageOrientationEventArgs(PageOrientation orientation, double width, double height)
        {
            Orientation = orientation;
            Width = width;
            Height = height;
        }

    }
}
