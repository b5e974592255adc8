/*
 * Relays swipe notifications from the InteractiveScrollView_SwipeChanged handler to outside
 * subscribers through the page's own SwipeChanged event, and clears template and content on
 * disposal.
 */
using System;
using SolbeRia.XForms.SDK.Controls.Interactive;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Demo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemoIntroPage : DisposableView
    {
        public event EventHandler<SwipeEventArgs> SwipeChanged;

        public DemoIntroPage()
        {
            this.InitializeComponent();
        }

        private void InteractiveScrollView_SwipeChanged(object sender, SwipeEventArgs e)
        {
            // Passes the original sender through unchanged; with no subscribers the
            // null-conditional call does nothing.
            SwipeChanged?.Invoke(sender, e);
        }

        public override void Dispose()
        {
            this.ControlTemplate = null;
            this.Content = null;
        }
    }
}
