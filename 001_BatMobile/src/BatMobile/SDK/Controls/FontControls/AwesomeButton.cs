/*
 * A Xamarin.Forms button whose FontFamily tracks the bindable AwesomeType value, converted through
 * ToFontString both in the constructor and in the property-changed callback.
 */
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using JetBrains.Annotations;

namespace BatMobile.SDK.Controls.FontControls
{
    public class AwesomeButton : Button
    {
        public static readonly BindableProperty AwesomeTypeProperty = BindableProperty.Create(
            "AwesomeType", typeof(FontAwesomeTypes), typeof(AwesomeButton), default(FontAwesomeTypes),
            BindingMode.OneWay, null, OnTypeChanged);

        public FontAwesomeTypes AwesomeType
        {
            get => (FontAwesomeTypes) GetValue(AwesomeTypeProperty);
            set => SetValue(AwesomeTypeProperty, value);
        }

        public AwesomeButton()
        {
            // Needed because the changed callback does not fire while AwesomeType keeps its
            // default value, so without this the font would stay unset until a non-default type is
            // assigned.
            FontFamily = default(FontAwesomeTypes).ToFontString();
        }

        private static void OnTypeChanged(BindableObject bindable, [CanBeNull] object oldValue,
            [CanBeNull] object newValue)
        {
            var button = bindable as AwesomeButton;
            var value = (FontAwesomeTypes) newValue;

            // The callback is static, so it reaches the instance through bindable and leaves any
            // other bindable type untouched.
            if (button != null) button.FontFamily = value.ToFontString();
        }
    }
}
