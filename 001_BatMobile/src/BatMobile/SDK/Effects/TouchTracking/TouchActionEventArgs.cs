using System;
using Xamarin.Forms;

namespace BatMobile.SDK.Effects.TouchTracking
{
    /// <summary>
    /// One touch reported by a <see cref="TouchEffect"/>: the finger's id, its phase and its
    /// position in the view, in view units.
    /// </summary>
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location)
        {
            Id = id;
            Type = type;
            Location = location;
        }

        public long Id { get; }

        public TouchActionType Type { get; }

        public Point Location { get; }
    }

    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
