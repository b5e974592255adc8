using System;
using Xamarin.Forms;

namespace SolbeRia.XForms
{
    /// <summary>
    /// Represents an event with a <see cref="Point"/>
    /// </summary>
    public class PointEventArgs : EventArgs
    {
        /// <summary>
        /// Eg. A location where a tap occurred
        /// </summary>
        public Point Point { get; protected set; }

        /// <summary>
        /// Point is a struct, so this stores a copy; only subclasses can reassign it.
        /// </summary>
        public PointEventArgs(Point point)
        {
            Point = point;
        }
    }
}
