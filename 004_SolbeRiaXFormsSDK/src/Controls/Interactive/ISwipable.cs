/*
 * Lets a control raise SwipeChanged through OnSwipeChanged with swipe event data.
 */
using System;

namespace SolbeRia.XForms.SDK.Controls.Interactive
{
    public interface ISwipable
    {
        event EventHandler<SwipeEventArgs> SwipeChanged;

        void OnSwipeChanged(SwipeEventArgs e);
    }
}
