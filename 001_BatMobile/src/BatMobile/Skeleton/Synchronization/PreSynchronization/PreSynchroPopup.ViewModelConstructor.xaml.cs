/*
 * A popup bound to a pre-synchronization view model that fades the bottom of its scrolling content
 * until the user reaches the end, and swallows the back button.
 */
using System.Linq;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using GradientStop = Xamarin.Forms.PancakeView.GradientStop;
using GradientStopCollection = Xamarin.Forms.PancakeView.GradientStopCollection;

namespace BatMobile.Skeleton.Synchronization.PreSynchronization
{
    public partial class PreSynchroPopup : TemplatedPopupPage
    {
        public PreSynchroPopup(PreSynchroViewModel vm)
        {
            // The binding context is set before the XAML loads, so its bindings resolve against
            // the view model as they are created.
            BindingContext = vm;
            InitializeComponent();
        }

        void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (sender is ScrollView scrollView)
            {
                // Allows one unit of slack: with content 1000 high and a viewport of 400, a
                // ScrollY of 599 already counts as the end.
                var isAtEnd = scrollView.ContentSize.Height - scrollView.Height <= e.ScrollY + 1;
                // At the end the fade is removed; otherwise it is rebuilt only when empty, from
                // transparent white to opaque white.
                if (isAtEnd)
                    pancakeGradient.BackgroundGradientStops.Clear();
                else if (pancakeGradient.BackgroundGradientStops == null || !pancakeGradient.BackgroundGradientStops.Any())
                    pancakeGradient.BackgroundGradientStops =
                        new GradientStopCollection()
                        {
                            new GradientStop{Color = Color.FromHex("00FFFFFF"),Offset = 0f},
                            new GradientStop{Color = Color.FromHex("FFFFFF"),Offset = 1f},
                        };
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the popup stays open.
            return true;
        }
    }
}
