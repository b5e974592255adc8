/*
 * Passes the horizontal scroll of the release pages to each page that has come into view, and
 * ignores swipes.
 */
using Lottie.Forms;
using System;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.Carousel;
using BatMobile.SDK.Loc;
using MoreLinq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.ReleaseNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReleaseView : DisposableView
    {
        public ReleaseView()
        {
            InitializeComponent();
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            for (var pos = 0; pos < Pages.Children.Count; pos++)
            {
                var page = Pages.Children[pos];
                // Children must be in increasing X order, since the loop stops at the first page
                // past mid-screen. With Width 400 and ScrollX 500, a page at 400 gets distance
                // 100, and a page at 800 stops the loop.
                if(page.X > e.ScrollX + Width / 2)
                    break;

                ((Page)page).HandleScrolled(Math.Abs(e.ScrollX - page.X), Width);
            }
        }

        private void scrollView_SwipeChanged(object sender, SwipeEventArgs e)
        {
        }
    }
}
