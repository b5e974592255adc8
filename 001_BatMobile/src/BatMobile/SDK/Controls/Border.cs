using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    /// <summary>
    /// Content with a border whose sides can have their own widths; the platform's renderer draws
    /// the sides over the content.
    /// </summary>
    public class Border : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Border), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(Thickness), typeof(Border), default(Thickness));

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Thickness BorderWidth
        {
            get => (Thickness)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }
    }
}
