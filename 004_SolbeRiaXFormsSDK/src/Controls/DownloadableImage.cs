/*
 * Declares a XAML-compiled ContentView with an ImageSource bindable property, null by default, for
 * the XAML part of the class to use; the constructor loads that XAML through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadableImage : ContentView
    {
        /// <summary>
        /// TwoWay mode lets a change made on the control flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(DownloadableImage), null, BindingMode.TwoWay);

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public DownloadableImage()
        {
            InitializeComponent();
        }
    }
}
