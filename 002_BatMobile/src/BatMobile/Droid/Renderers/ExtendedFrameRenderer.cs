/*
 * Draws an ExtendedFrame on Android with its own radius for each corner. Each time the element is
 * attached, or a watched property changes, a new GradientDrawable is built and set as the view's
 * background. The drawable takes the four corner values, converted to pixels, and is filled with
 * the element's background colour. A frame that is not an ExtendedFrame keeps the base rendering.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using BatMobile.SDK.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BatMobile.Droid.Renderers
{
    public class ExtendedFrameRenderer : FrameRenderer
    {
        public ExtendedFrameRenderer(Context context) : base(context)
        {

        }

        private void UpdateCornerRadius()
        {
            if (Element is ExtendedFrame view)
            {
                var radius = view.CornerRadius;
                var topLeft = Context.ToPixels(radius.TopLeft);
                var topRight = Context.ToPixels(radius.TopRight);
                var bottomLeft = Context.ToPixels(radius.BottomLeft);
                var bottomRight = Context.ToPixels(radius.BottomRight);
                // SetCornerRadii expects eight values, an x and a y radius for each corner in the
                // order top-left, top-right, bottom-right, bottom-left. That is why each pixel
                // value appears twice. For example, a 10 dp top-left radius on a density-2 screen
                // starts the array with 20, 20.
                var radii = new float[] { topLeft, topLeft, topRight, topRight, bottomRight, bottomRight, bottomLeft, bottomLeft };
                GradientDrawable gd = new GradientDrawable();
                gd.SetCornerRadii(radii);
                // The colour has to be set here because assigning Background below replaces the
                // whole drawable, colour included.
                gd.SetColor(view.BackgroundColor.ToAndroid());

                Background = gd;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            // OnElementChanged also runs when the renderer is detached, with NewElement null. The
            // check skips that case.
            if (e.NewElement != null)
            {
                UpdateCornerRadius();
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // nameof yields the plain strings "CornerRadius", "BackgroundColor" and
            // "ExtendedFrame", which are compared with the changed property's name.
            if (e.PropertyName == nameof(CornerRadius) ||
                e.PropertyName == nameof(VisualElement.BackgroundColor) || e.PropertyName == nameof(ExtendedFrame))
                UpdateCornerRadius();
        }
    }
}
