/*
 * Page that re-raises swipe changes from its scroll view handler as its own SwipeChanged event,
 * and clears its template and content when disposed.
 */
using System;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BatMobile.Demo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemoInfosPage : DisposableView
    {
        public DemoInfosPage()
        {            
            InitializeComponent();
        }

        private void InteractiveScrollView_SwipeChanged(object sender, SolbeRia.XForms.SDK.Controls.Interactive.SwipeEventArgs e)
        {
            // The original sender is passed on, so subscribers receive the scroll view rather than
            // this page.
            SwipeChanged?.Invoke(sender, e);
        }

        public event EventHandler<SolbeRia.XForms.SDK.Controls.Interactive.SwipeEventArgs> SwipeChanged;

        public override void Dispose()
        {
            // SwipeChanged subscribers are left attached.
            ControlTemplate = null;
            Content = null;
        }
    }
}
