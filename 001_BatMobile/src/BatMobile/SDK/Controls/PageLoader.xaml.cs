/*
 * Shows an overlay whose mainLayout fades in and out as ShowLoader changes, with its size, message
 * and background opacity set through bindable properties. The view starts hidden. Setting
 * ShowLoader to true makes it visible and fades it to full opacity over 300 ms. Setting it to
 * false fades it out, then hides it unless ShowLoader was set back to true during the fade.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageLoader : ContentView
    {
        /// <summary>
        /// The default is 150 on tablets and 100 on other idioms, and AnimationWidthProperty uses
        /// the same rule.
        /// </summary>
        public static readonly BindableProperty AnimationHeightProperty = BindableProperty.Create("AnimationHeight",
            typeof(double), typeof(PageLoader), Device.Idiom == TargetIdiom.Tablet ? 150d : 100d, BindingMode.TwoWay);

        public static readonly BindableProperty AnimationWidthProperty = BindableProperty.Create("AnimationWidth",
            typeof(double), typeof(PageLoader), Device.Idiom == TargetIdiom.Tablet ? 150d : 100d, BindingMode.TwoWay);

        /// <summary>
        /// ShowLoader is the only property with a change callback, so only it starts the fades.
        /// </summary>
        public static readonly BindableProperty ShowLoaderProperty = BindableProperty.Create("ShowLoader",
            typeof(bool), typeof(PageLoader), false, BindingMode.TwoWay, propertyChanged: ShowLoaderChanged);

        public static readonly BindableProperty MessageProperty = BindableProperty.Create("Message", typeof(string),
            typeof(PageLoader), null, BindingMode.TwoWay);

        public static readonly BindableProperty BackgroundOpacityProperty = BindableProperty.Create(
            "BackgroundOpacity", typeof(float), typeof(PageLoader), 0.8f, BindingMode.TwoWay);

        public float BackgroundOpacity
        {
            get => (float) GetValue(BackgroundOpacityProperty);
            set => SetValue(BackgroundOpacityProperty, value);
        }

        public double AnimationHeight
        {
            get => (double) GetValue(AnimationHeightProperty);
            set => SetValue(AnimationHeightProperty, value);
        }

        public double AnimationWidth
        {
            get => (double) GetValue(AnimationWidthProperty);
            set => SetValue(AnimationWidthProperty, value);
        }

        public bool ShowLoader
        {
            get => (bool) GetValue(ShowLoaderProperty);
            set => SetValue(ShowLoaderProperty, value);
        }

        public string Message
        {
            get => (string) GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public PageLoader()
        {
            // The view is hidden before the layout loads, so nothing appears until ShowLoader
            // first turns true.
            IsVisible = false;

            InitializeComponent();
        }

        private static async void ShowLoaderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Calls where the object is not a PageLoader or the new value is not a bool are
            // ignored.
            if (bindable is PageLoader loader && newValue is bool mustShow)
            {
                if (mustShow)
                {
                    // The view must be visible before the fade starts, or the fade-in would not be
                    // seen.
                    loader.IsVisible = true;
                    await loader.mainLayout.FadeTo(1d, 300, Easing.Linear);
                }
                else
                {
                    await loader.mainLayout.FadeTo(0d, 300, Easing.Linear);
                    // ShowLoader is read again because it may have turned true during the 300 ms
                    // fade-out, and hiding the view then would drop a loader that should be shown.
                    if (!loader.ShowLoader)
                        loader.IsVisible = false;
                }
            }
        }
    }
}
