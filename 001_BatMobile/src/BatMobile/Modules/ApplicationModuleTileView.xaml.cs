/*
 * Shows a tile whose secondary list of reserve module view models is toggled open and closed with
 * a fade-and-slide animation run by OpenSecondaryCommand. IsSecondarySelectionClosed records
 * whether that list is shown and raises change notifications. Tapping an item hides the list at
 * once, marks it closed and runs that item's OpenCommand. On layout, the main frame's height is
 * capped according to device idiom.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Reserve.ReserveModules;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Modules
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationModuleTileView : ContentView
    {
        public static readonly BindableProperty ReservesModulesProperty =
            BindableProperty.Create(nameof(ReservesModules), typeof(ObservableCollection<ReserveModuleViewModel>), typeof(ApplicationModuleTileView), null, BindingMode.OneWay);
        public ObservableCollection<ReserveModuleViewModel> ReservesModules
        {
            get => (ObservableCollection<ReserveModuleViewModel>)GetValue(ReservesModulesProperty);
            set => SetValue(ReservesModulesProperty, value);
        }

        public MutexAsyncCommand OpenSecondaryCommand { get; set; }

        public ApplicationModuleTileView()
        {
            // Set before InitializeComponent, so the view starts in the closed state.
            IsSecondarySelectionClosed = true;
            OpenSecondaryCommand = new MutexAsyncCommand(SecondarySelectionAnimationActionAsync);
            InitializeComponent();
        }

        private bool _isSecondarySelectionClosed;
        public bool IsSecondarySelectionClosed
        {
            get => _isSecondarySelectionClosed;
            set
            {
                _isSecondarySelectionClosed = value;
                OnPropertyChanged();
            }
        }

        private async System.Threading.Tasks.Task SecondarySelectionAnimationActionAsync()
        {
            if (!IsSecondarySelectionClosed)
            {
                // The flag flips before the fade-out starts, so it already reads closed during the
                // 300 ms animation.
                IsSecondarySelectionClosed = true;

                await System.Threading.Tasks.Task.WhenAll(
                list.FadeTo(0, 300, Easing.CubicOut),
                list.TranslateTo(20, 0, 300, Easing.CubicOut));

                // Hidden only after both animations finish, so the fade stays visible.
                list.IsVisible = false;
            }
            else
            {
                // Starts 20 units to the right and is made visible first, so it can slide left
                // into place while fading in.
                list.TranslationX = 20;
                list.IsVisible = true;
                IsSecondarySelectionClosed = false;

                await System.Threading.Tasks.Task.WhenAll(
                    list.FadeTo(1, 300, Easing.CubicIn),
                    list.TranslateTo(0, 0, 300, Easing.CubicIn));
            }
        }

        private void ListItemSelected(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is ReserveModuleViewModel item)
            {
                // Hidden immediately with no animation, unlike the toggle.
                list.IsVisible = false;
                IsSecondarySelectionClosed = true;
                item.OpenCommand.Execute(null);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            var maxheight = 200.0;
            if (Device.Idiom == TargetIdiom.Phone)
                maxheight = 150.0;

            // Only shrinks, never grows: on a phone, a height of 180 gives a request of 150, while
            // on other idioms 180 is left alone.
            if (height > maxheight)
                MainFrame.HeightRequest = maxheight;
        }
    }
}
