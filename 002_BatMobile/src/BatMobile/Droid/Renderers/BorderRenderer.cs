/*
 * Draws separate borders on each side of a content view whose element is a Border. After the base
 * draw, each side whose width is greater than zero is converted from density-independent units to
 * pixels by multiplying by the display density. That side becomes a BorderLayer whose frame is a
 * line along the edge, inset by half the stroke width so the whole stroke falls inside the view.
 * On API levels below 21, the view switches to a software layer when it is first attached.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using BatMobile.SDK.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BatMobile.Droid.Renderers
{
	public class BorderRenderer : VisualElementRenderer<ContentView>
	{
		public BorderRenderer(Context context)
            : base(context)
        {

        }

        void InsertBorderLayer(Android.Graphics.Canvas canvas, BorderLayer layer)
        {
            // The frame is read as a line from its top-left to its bottom-right corner, not as a
            // rectangle. Every frame built in Draw has either zero width or zero height, so the
            // result is a straight edge.
            canvas.DrawLine(layer.Frame.Left, layer.Frame.Top, layer.Frame.Right, layer.Frame.Bottom, layer.Paint);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ContentView> e)
        {
            base.OnElementChanged(e);

            // Setup runs only when no earlier element is being replaced.
            if (e.OldElement != null)
            {
                return;
            }

            if ((int)Build.VERSION.SdkInt < 21)
            {
                SetLayerType(LayerType.Software, null);
            }
        }

        public override void Draw(Canvas canvas)
        {
            // The base content is drawn first so the borders are painted on top of it.
            base.Draw(canvas);

            var layer = Element as Border;
            // Elements that are not a Border get only the base drawing.
            if (layer != null)
            {
                Android.Graphics.Color borderColor = layer.BorderColor.ToAndroid();
                // Widths are in density-independent units. For example, a width of 2 at density 3
                // gives a 6 px stroke.
                float borderLeftWidth = ((float)layer.BorderWidth.Left) * Context.Resources.DisplayMetrics.Density;
                float borderRightWidth = ((float)layer.BorderWidth.Right) * Context.Resources.DisplayMetrics.Density;
                float borderTopWidth = ((float)layer.BorderWidth.Top) * Context.Resources.DisplayMetrics.Density;
                float borderBottomWidth = ((float)layer.BorderWidth.Bottom) * Context.Resources.DisplayMetrics.Density;

                //Left border
                if (borderLeftWidth > 0)
                {
                    // A stroke is centred on its line, so a 6 px stroke drawn at x = 3 covers x 0
                    // to 6, flush with the left edge.
                    var left = 0 + borderLeftWidth / 2;
                    var top = 0;
                    var right = 0 + borderLeftWidth / 2;
                    var bottom = (float)layer.Height * Context.Resources.DisplayMetrics.Density;
                    var borderFrame = new RectF(left, top, right, bottom);
                    var borderLayer = new BorderLayer(borderColor, borderLeftWidth, borderFrame);
                    InsertBorderLayer(canvas, borderLayer);
                }

                //Right border
                if (borderRightWidth > 0)
                {
                    // Mirrors the left case. A view 100 units wide at density 3 is 300 px, so with
                    // a 6 px stroke the line runs at x = 297 and covers 294 to 300.
                    var left = (float)layer.Width * Context.Resources.DisplayMetrics.Density - borderRightWidth / 2;
                    var top = 0;
                    var right = (float)layer.Width * Context.Resources.DisplayMetrics.Density - borderRightWidth / 2;
                    var bottom = (float)layer.Height * Context.Resources.DisplayMetrics.Density;
                    var borderFrame = new RectF(left, top, right, bottom);
                    var borderLayer = new BorderLayer(borderColor, borderRightWidth, borderFrame);
                    InsertBorderLayer(canvas, borderLayer);
                }

                //Top border
                if (borderTopWidth > 0)
                {
                    var left = 0;
                    // The line sits half a stroke below the top edge and spans the full width.
                    var top = 0 + borderTopWidth / 2;
                    var right = (float)layer.Width * Context.Resources.DisplayMetrics.Density;
                    var bottom = 0 + borderTopWidth / 2;
                    var borderFrame = new RectF(left, top, right, bottom);
                    var borderLayer = new BorderLayer(borderColor, borderTopWidth, borderFrame);
                    InsertBorderLayer(canvas, borderLayer);
                }

                //Bottom border
                if (borderBottomWidth > 0)
                {
                    var left = 0;
                    // The line sits half a stroke above the bottom edge, measured from the element
                    // height converted to pixels.
                    var top = (float)layer.Height * Context.Resources.DisplayMetrics.Density - borderBottomWidth / 2;
                    var right = (float)layer.Width * Context.Resources.DisplayMetrics.Density;
                    var bottom = (float)layer.Height * Context.Resources.DisplayMetrics.Density - borderBottomWidth / 2;
                    var borderFrame = new RectF(left, top, right, bottom);
                    var borderLayer = new BorderLayer(borderColor, borderBottomWidth, borderFrame);
                    InsertBorderLayer(canvas, borderLayer);
                }
            }
        }
    }
}
