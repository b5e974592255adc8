/*
 * Editor renderer that draws an ExtendedEditor's background itself. The background is a rounded
 * rectangle with the fill colour and border width, and its border switches to the focused colour
 * while the editor has focus. The style is built on attach and rebuilt when any of the listed
 * properties changes. The element's own background colour is forced to transparent, and cursor
 * position changes are applied as the native selection. Attach also sets a DroidTouchListener on
 * the native text field.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using BatMobile.Droid.SDK;
using BatMobile.SDK.Controls;
using SolbeRia.XForms.SDK.Utils;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

namespace BatMobile.Droid.Renderers
{
	public class ExtendedEditorRenderer : EditorRenderer
	{
		public ExtendedEditorRenderer(Context context) : base(context)
		{

		}

        void SetBackgroundStyle()
        {
            // Casts directly, so the element must be an ExtendedEditor.
            var element = (ExtendedEditor)Element;
            var backgroundColor = element.BackColor;

            // Clears the native background so only the drawable set below shows.
            this.Control.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());

            GradientDrawable gradientDrawable = new GradientDrawable();

            gradientDrawable.SetShape(ShapeType.Rectangle);

            gradientDrawable.SetColor(backgroundColor.ToAndroid());
            // Stroke width goes through ToPhysicalPixel and is truncated to an int.
            gradientDrawable.SetStroke((int)element.BorderWidth.ToPhysicalPixel(), element.IsFocused ? element.FocusedColor.ToAndroid() : element.BorderColor.ToAndroid());
            gradientDrawable.SetCornerRadius(DpToPixels(this.Context, System.Convert.ToSingle(element.BorderRadius)));

            Xamarin.Forms.Platform.Android.ViewExtensions.SetBackground(this.Control, gradientDrawable);
            Control.ClipToOutline = true;
            // Horizontal padding adds twice the corner radius. For example, radius 8 with left
            // padding 4 gives 20 DIP, which is 60 px at density 3.
            Control.SetPadding(
                (int)DpToPixels(this.Context, System.Convert.ToSingle(element.BorderRadius * 2 + element.Padding.Left)),
                (int)DpToPixels(this.Context, System.Convert.ToSingle(element.Padding.Top)),
                (int)DpToPixels(this.Context, System.Convert.ToSingle(element.BorderRadius * 2 + element.Padding.Right)),
                (int)DpToPixels(this.Context, System.Convert.ToSingle(element.Padding.Bottom)));
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                this.SetBackgroundStyle();
                var editText = this.Control;
                if (editText != null)
                {
                    editText.SetOnTouchListener(new DroidTouchListener());
                }
            }
        }


        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if ((e.PropertyName == ExtendedEditor.BorderColorProperty.PropertyName) ||
               (e.PropertyName == ExtendedEditor.FocusedColorProperty.PropertyName) ||
                (e.PropertyName == ExtendedEditor.BorderRadiusProperty.PropertyName) ||
                (e.PropertyName == ExtendedEditor.BorderWidthProperty.PropertyName) ||
                (e.PropertyName == ExtendedEditor.BackColorProperty.PropertyName) ||
                (e.PropertyName == Xamarin.Forms.Editor.IsFocusedProperty.PropertyName) ||
                (e.PropertyName == ExtendedEditor.PaddingProperty.PropertyName))
            {
                if (this.Element is ExtendedEditor)
                {
                    this.SetBackgroundStyle();
                }
            }

            if (e.PropertyName == Xamarin.Forms.View.BackgroundColorProperty.PropertyName)
            {
                // Any background colour set on the element is reset to transparent. Setting the
                // same value again raises no further change.
                this.Element.BackgroundColor = Xamarin.Forms.Color.Transparent;
            }

            if (e.PropertyName == ExtendedEditor.CursorPositionProperty.PropertyName)
            {
                // SetSelection with one index moves the caret there without selecting any text.
                if (Element is ExtendedEditor extendedEditor)
                    Control.SetSelection(extendedEditor.CursorPosition);
            }
        }        

        public static float DpToPixels(Context context, float valueInDp)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
            // With Dip units the value is multiplied by the display density, so 10 DIP at density
            // 2.75 gives 27.5 px.
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, displayMetrics);
        }
    }
}
