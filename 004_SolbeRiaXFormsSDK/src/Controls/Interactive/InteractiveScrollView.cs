using System;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.Interactive
{
    /// <summary>
    /// ScrollView that tells the swipes its platform renderer reports.
    /// </summary>
    public class InteractiveScrollView : ScrollView, ISwipable
    {
        public event EventHandler<SwipeEventArgs> SwipeChanged;

        public void OnSwipeChanged(SwipeEventArgs e) => SwipeChanged?.Invoke(this, e);
    }

    /// <summary>
    /// StackLayout that tells the swipes its platform renderer reports.
    /// </summary>
    public class InteractiveStackLayout : StackLayout, ISwipable
    {
        public event EventHandler<SwipeEventArgs> SwipeChanged;

        public void OnSwipeChanged(SwipeEventArgs e) => SwipeChanged?.Invoke(this, e);
    }
}
