/*
 * Adds a bindable color setting to the Xamarin.Forms radio button, with its value kept in the
 * bindable property store.
 */
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.Buttons
{
    public class ExtendedRadioButton : RadioButton
    {
        /// <summary>
        /// Defaults to black; one-way mode pushes bound source values into the control, never back.
        /// </summary>
        public static readonly BindableProperty RadioColorProperty =
                    BindableProperty.Create("RadioColor", typeof(Color), typeof(ExtendedRadioButton), Color.Black, BindingMode.OneWay);

        public Color RadioColor
        {
            get => (Color)GetValue(RadioColorProperty);
            set => SetValue(RadioColorProperty, value);
        }
    }
}
