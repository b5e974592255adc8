/*
 * Reports where a touch ends on a BoxView. When a finger lifts, the touch point is converted from
 * pixels to density-independent units and passed to the element's OnTapped, if the element
 * implements ITappable. The Touch handler is added on first attachment and removed when the
 * element is detached.
 */
using System;

using Xamarin.Forms;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using SolbeRia.XForms.SDK.Droid;
using Android.Views;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.Interactive;

namespace BatMobile.Droid.Renderers
{
    public class PositionTappedBoxRenderer : BoxRenderer
    {
        public PositionTappedBoxRenderer(Context context) : base(context)
        {
        }

        private void PositionTappedBoxRenderer_Touch(object sender, TouchEventArgs e)
        {

            // Only the Up action counts, so a press that is dragged reports the point where the
            // finger lifted.
            if (e.Event.Action == MotionEventActions.Up)
            {
                float DpiFactor = Context.Resources.DisplayMetrics.Density;
                float x = e.Event.GetX();
                float y = e.Event.GetY();
                // Dividing by the display density turns pixels into dp. For example, x = 300 px on
                // a density of 2.0 becomes 150.
                float xInDip = x / DpiFactor;
                float yInDip = y / DpiFactor;

                if (Element is ITappable t)
                {
                    // The inner new builds the point from the two dp values, and the outer new
                    // wraps it in the argument type that OnTapped takes.
                    t.OnTapped(new(new(xInDip, yInDip)));
                }

            }

        }


        protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
        {
            base.OnElementChanged(e);

            if(e.NewElement is null)
            {
                Touch -= PositionTappedBoxRenderer_Touch;
                // The early return keeps a detached renderer from subscribing again.
                return;
            }

            if(e.OldElement is null)
            {
                Touch += PositionTappedBoxRenderer_Touch;
            }
        }

    }
}
