using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.Buttons
{
    /// <summary>
    /// ContentButton whose corners are rounded by Radius.
    /// </summary>
    public class RoundedButton : ContentButton
    {
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create(nameof(Radius), typeof(float), typeof(RoundedButton), 0f);

        public float Radius
        {
            get => (float)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }
    }
}
