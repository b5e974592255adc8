using System;
using Xamarin.Forms;

namespace BatMobile.SDK.Effects.TouchTracking
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

    /// <summary>
    /// Reports each touch of the element it is attached to (pressed, moved, released...), one id per finger.
    /// The platform's effect calls <see cref="OnTouchAction"/>; with Capture, a touch keeps being reported
    /// after it leaves the element.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public bool Capture { get; set; }

        public TouchEffect() : base("BatMobile.TouchEffect")
        {
        }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }

    /// <summary>
    /// A touch: its finger's id, its phase and its position in the element.
    /// </summary>
    public class TouchActionEventArgs : EventArgs
    {
        public long Id { get; }

        public TouchActionType Type { get; }

        public Point Location { get; }

        public bool IsInContact { get; }

        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }
    }
}
