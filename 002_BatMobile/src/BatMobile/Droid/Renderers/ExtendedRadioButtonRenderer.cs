/*
 * Tints the circle of the native radio control with the ExtendedRadioButton's RadioColor. This
 * happens once when the element is attached and again whenever RadioColorProperty changes. A plain
 * RadioButton keeps the base renderer's look.
 */
using Android.Content.Res;
using BatMobile.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BatMobile.Droid.Renderers
{
    public class ExtendedRadioButtonRenderer : RadioButtonRenderer
    {
        public ExtendedRadioButtonRenderer(Android.Content.Context context) : base(context)
        {
        }

        private void ApplyRadioColorOnControl()
        {
            if (this.Element is ExtendedRadioButton extendedRadioButton)
            {
                // ColorStateList.ValueOf builds a list with one colour for every state, so checked
                // and unchecked circles share the same tint.
                Control.ButtonTintList = ColorStateList.ValueOf(extendedRadioButton.RadioColor.ToAndroid());
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<RadioButton> e)
        {
            // The base call runs first so that Control exists before its tint list is assigned.
            base.OnElementChanged(e);
            ApplyRadioColorOnControl();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == ExtendedRadioButton.RadioColorProperty.PropertyName)
            {
                ApplyRadioColorOnControl();
            }
        }
    }
}
