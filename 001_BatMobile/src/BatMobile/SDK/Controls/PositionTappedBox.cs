/*
 * A BoxView that passes taps given to OnTapped, along with their point arguments, on to the
 * subscribers of Tapped.
 */
using System;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Controls.Interactive;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms;

namespace BatMobile.SDK.Controls
{
    [Preserve(Conditional = true)]
    public class PositionTappedBox : BoxView, ITappable
    {
        public PositionTappedBox()
        {
        }

        public event EventHandler<PointEventArgs> Tapped;

        public virtual void OnTapped(PointEventArgs e)
        {
            // If no handler is subscribed the call does nothing, and the sender is always this
            // box.
            Tapped?.Invoke(this, e);
        }
    }
}
