/*
 * A BitmapDrawable that draws only through its settable inner Drawable, and draws nothing while
 * that is null.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

namespace SolbeRia.XForms.SDK.Droid.HtmlLabel
{
    internal class UrlDrawable : BitmapDrawable
    {
        public Drawable Drawable { get; set; }

        public override void Draw(Canvas canvas)
        {
            Drawable?.Draw(canvas);
        }
    }
}
