/*
 * Adds a corner radius, a border color and a border thickness to a ContentButton as bindable
 * properties, so they can be set in styles or bindings; the class itself only declares and stores
 * them.
 */
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.Buttons
{
    /// <summary>
    /// ContentButton whose corners are rounded by Radius.
    /// </summary>
    public class RoundedButton : ContentButton
    {
        /// <summary>
        /// Defaults to 0, so corners start square until a radius is set.
        /// </summary>
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create(nameof(Radius), typeof(float), typeof(RoundedButton), 0f);

        /// <summary>
        /// Defaults to Color.Default, the framework's marker for "no color chosen".
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundedButton), Color.Default);

        /// <summary>
        /// Width of the border, 0 for none.
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(int), typeof(RoundedButton), 0);

        public float Radius
        {
            get => (float)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public int BorderThickness
        {
            get => (int)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }
    }
}
