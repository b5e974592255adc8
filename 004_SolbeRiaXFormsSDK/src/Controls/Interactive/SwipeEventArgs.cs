using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.Interactive
{
    /// <summary>
    /// Represents an event with a <see cref="Point"/> and <see cref="SwipeDirection"/>
    /// </summary>
    public class SwipeEventArgs : PointEventArgs
    {
        /// <summary>
        /// Eg. Swipe direction
        /// </summary>
        public SwipeDirection Direction { get; protected set; }

        /// <summary>
        /// The base constructor stores Point first; Direction, like Point, can be reassigned only
        /// by subclasses.
        /// </summary>
        public SwipeEventArgs(Point point, SwipeDirection direction) : base(point)
        {
            Direction = direction;
        }
    }
}
