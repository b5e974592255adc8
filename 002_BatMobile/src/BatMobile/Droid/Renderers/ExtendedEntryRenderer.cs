/*
 * Styles an Android text entry from its ExtendedEntry settings, on top of the inherited
 * touch-scroll tracking. When an element is attached, the native control gets its editor-action
 * listener and select-all setting once, then its background drawable. Later changes to the border,
 * focus and background properties rebuild the whole drawable through SetBackgroundStyle. The Forms
 * BackgroundColor is kept transparent so it does not hide that drawable, and DpToPixels turns dp
 * values into pixels for the radius and padding.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using BatMobile.SDK.Controls;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


namespace BatMobile.Droid.Renderers
{
    /// <summary>
    /// Entry with rounded border, select-all on focus and padding scaled to height.
    /// </summary>
    public class ExtendedEntryRenderer : CustomEntryRenderer
    {
        public ExtendedEntryRenderer(Context context) : base(context)
        {

        }

        void SetBackgroundStyle()
        {
            // The cast is unchecked, so Element must be an ExtendedEntry here; any other Entry
            // throws an InvalidCastException.
            var element = (ExtendedEntry)Element;
            var backgroundColor = element.BackColor;

            // The control's own background colour is cleared so that only the drawable set below
            // is seen.
            Control.SetBackgroundColor(Color.Transparent.ToAndroid());

            // A new drawable is built on every call, so each redraw replaces the previous
            // background rather than altering it.
            GradientDrawable gradientDrawable = new GradientDrawable();

            gradientDrawable.SetShape(ShapeType.Rectangle);

            gradientDrawable.SetColor(backgroundColor.ToAndroid());
            // The border width is converted from dp to physical pixels and truncated; while
            // IsFocused is true, the stroke uses FocusedColor.
            gradientDrawable.SetStroke((int)element.BorderWidth.ToPhysicalPixel(), element.IsFocused ? element.FocusedColor.ToAndroid() : element.BorderColor.ToAndroid());
            // The corner radius goes through DpToPixels, so a radius of 8 at density 2 becomes 16
            // px.
            gradientDrawable.SetCornerRadius(DpToPixels(this.Context, System.Convert.ToSingle(element.BorderRadius)));

            Xamarin.Forms.Platform.Android.ViewExtensions.SetBackground(this.Control, gradientDrawable);
            // Outline clipping keeps the content inside the rounded shape. Horizontal padding is
            // twice the radius on each side, so a radius of 8 gives 16 dp left and right.
            Control.ClipToOutline = true;
            // Vertical padding is 24% of the height above and 22% below; a 50 dp height gives 12
            // and 11 dp.
            Control.SetPadding(
                (int)DpToPixels(this.Context, System.Convert.ToSingle(element.BorderRadius * 2)),
                (int)DpToPixels(this.Context, System.Convert.ToSingle(element.HeightRequest * 0.24)),
                (int)DpToPixels(this.Context, System.Convert.ToSingle(element.BorderRadius * 2)),
                (int)DpToPixels(this.Context, System.Convert.ToSingle(element.HeightRequest * 0.22)));
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Listeners and select-all are set once, on the first element.
            if (e.OldElement == null)
            {
                var nativeEntry = Control;

                if (nativeEntry != null)
                {
                    // The renderer itself handles editor actions such as the keyboard action key.
                    nativeEntry.SetOnEditorActionListener(this);

                    // Only ExtendedEntry elements carry a select-all setting; other entries keep
                    // the platform default.
                    if (Element is ExtendedEntry entry)
                    {
                       nativeEntry.SetSelectAllOnFocus(entry.SelectAllOnFocus);
                    }
                }
            }

            // Unlike the block above, this runs for every newly attached element.
            if (e.NewElement != null)
            {
                this.SetBackgroundStyle();               
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Select-all is re-applied when changed later.
            if (e.PropertyName == ExtendedEntry.SelectAllOnFocusProperty.PropertyName)
            {
                var nativeEntry = Control;

                if (nativeEntry != null)
                {
                    if (Element is ExtendedEntry entry)
                    {
                        nativeEntry.SetSelectAllOnFocus(entry.SelectAllOnFocus);
                    }
                }
            }

            // Any of these changes rebuilds the whole drawable, padding included.
            if ((e.PropertyName == ExtendedEntry.BorderColorProperty.PropertyName) ||
               (e.PropertyName == ExtendedEntry.FocusedColorProperty.PropertyName) ||
                (e.PropertyName == ExtendedEntry.BorderRadiusProperty.PropertyName) ||
                (e.PropertyName == ExtendedEntry.BorderWidthProperty.PropertyName) ||
                (e.PropertyName == ExtendedEntry.BackColorProperty.PropertyName) ||
                (e.PropertyName == Xamarin.Forms.Entry.IsFocusedProperty.PropertyName))
            {
                if (this.Element is ExtendedEntry)
                {
                    this.SetBackgroundStyle();
                }
            }

            if (e.PropertyName == Xamarin.Forms.View.BackgroundColorProperty.PropertyName)
            {
                // Forms background colour is forced transparent so the drawn background shows.
                this.Element.BackgroundColor = Color.Transparent;
            }
        }

        public static float DpToPixels(Context context, float valueInDp)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
            // ApplyDimension with Dip multiplies by the display density, so 12 dp at density 2.5
            // is 30 px.
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, displayMetrics);
        }
    }
}
