/*
 * BoxView that exposes swipe and tap events. Its virtual OnSwipeChanged and OnTapped raise them
 * with itself as sender, and do nothing when no handler is attached.
 */
using System;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Controls.Interactive;
using Xamarin.Forms;
using SolbeRia.XForms;

namespace BatMobile.SDK.Controls
{
    public class InteractiveBoxView : BoxView, ISwipable, ITappable
    {
        #region ISwipable

        public event EventHandler<SwipeEventArgs> SwipeChanged;

        public virtual void OnSwipeChanged(SwipeEventArgs e)
        {
            SwipeChanged?.Invoke(this, e);
        }

        #endregion

        #region ITappable

        public event EventHandler<PointEventArgs> Tapped;

        public virtual void OnTapped(PointEventArgs e)
        {
            Tapped?.Invoke(this, e);
        }

        #endregion
    }
}
