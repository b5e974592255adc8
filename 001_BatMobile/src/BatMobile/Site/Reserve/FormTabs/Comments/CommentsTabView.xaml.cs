/*
 * Scrolls the XAML-defined scroll view to the end of its stack, with animation, each time the
 * stack gains a child, so the newest entry stays visible.
 */
using System;
using BatMobile.SDK.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.Comments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentsTabView : ContentView
    {
        public CommentsTabView()
        {
            InitializeComponent();
        }

        private void StackLayout_ChildAdded(object sender, ElementEventArgs e)
        {
            // The scroll is queued on the main thread rather than awaited in the handler, so it
            // runs after this event returns.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await scrollview.ScrollToAsync(stack, ScrollToPosition.End, true);
            });
        }
    }
}
