/*
 * Manages a fade at the end of a scrolling area: on each scroll event it looks up the template's
 * scroll view and gradient panel, removes the gradient once the offset reaches the end of the
 * content, and restores a transparent-to-white gradient otherwise.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using GradientStop = Xamarin.Forms.PancakeView.GradientStop;
using GradientStopCollection = Xamarin.Forms.PancakeView.GradientStopCollection;

namespace BatMobile.SDK.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExtendedScrollView : ContentView
	{
        /// <summary>
        /// Defaults to true, so the fade is managed unless a caller turns it off.
        /// </summary>
        public static readonly BindableProperty EndGradientIndicatorEnabledProperty  = BindableProperty.Create("EndGradientIndicatorEnabled", typeof(bool), typeof(ExtendedScrollView), true);
        public bool EndGradientIndicatorEnabled
        {
            get => (bool)GetValue(EndGradientIndicatorEnabledProperty);
            set => SetValue(EndGradientIndicatorEnabledProperty, value);
        }

        public ExtendedScrollView ()
		{
			InitializeComponent ();
		}

        void ExtendedScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if(EndGradientIndicatorEnabled)
            {
                var scrollView = GetTemplateChild("scrollView");
                var pancakeView = GetTemplateChild("endGradientIndicator");
                if (scrollView is ScrollView sv && pancakeView is PancakeView pv)
                {
                    // Largest reachable offset; for example, content 1200 tall in a view 400 tall
                    // gives 800.
                    var maxY = sv.ContentSize.Height - sv.Height;
                    // The one-unit slack counts offsets within one unit of the maximum as the end;
                    // with maxY 800, a ScrollY of 799.5 qualifies.
                    if (maxY <= e.ScrollY + 1)
                    {
                        pv.BackgroundGradientStops.Clear();
                    }
                    else if (pv.BackgroundGradientStops == null || !pv.BackgroundGradientStops.Any())
                    {
                        // Rebuilt only when no stops remain, so scroll events in mid-content don't
                        // replace the gradient each time.
                        pv.BackgroundGradientStops = new GradientStopCollection()
                        {
                            new GradientStop() { Color = Color.FromHex("00FFFFFF"), Offset = 0f },
                            new GradientStop() { Color = Color.FromHex("FFFFFF"), Offset = 1f }
                        };
                    }

                }
            }
        }
    }
}
