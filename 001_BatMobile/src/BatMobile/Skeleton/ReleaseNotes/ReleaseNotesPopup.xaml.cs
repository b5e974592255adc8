/*
 * Shows release notes in a popup bound to the ReleaseNotesViewModel passed to the constructor.
 * Swipes on the summary and release views both send their direction to the carousel's swipe
 * command, and a background tap runs the view model's close command. On disappearing, the page
 * detaches its template, its content and the carousel.
 */
using BatMobile.SDK.Controls;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Interactive;


namespace BatMobile.Skeleton.ReleaseNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReleaseNotesPopup : TemplatedPopupPage
    {
        public static readonly BindableProperty CurrentTitleAnimationProperty = BindableProperty.Create(nameof(CurrentTitleAnimation), typeof(string), typeof(ReleaseNotesPopup), default(string), BindingMode.OneWay);
        public string CurrentTitleAnimation
        {
            get => (string)GetValue(CurrentTitleAnimationProperty);
            set => SetValue(CurrentTitleAnimationProperty, value);
        }

        public ReleaseNotesPopup(ReleaseNotesViewModel VM)
        {
            // The binding context is set before InitializeComponent so XAML bindings resolve
            // against the view model from the start.
            BindingContext = VM;
            InitializeComponent();
        }

        private void SummaryView_SwipeChanged(object sender, SwipeEventArgs e)
        {
            carouselView.SwipCommand?.Execute(e.Direction);
        }

        private void ReleaseView_SwipeChanged(object sender, SwipeEventArgs e)
        {
            carouselView.SwipCommand?.Execute(e.Direction);
        }
        protected override bool OnBackgroundClicked()
        {
            if (BindingContext is ReleaseNotesViewModel VM)
            {
                // A null command gives null, which is not true, so the command runs only when it
                // exists and can execute.
                if (VM.ClosePopupCommand?.CanExecute(null) == true)
                {
                    VM.ClosePopupCommand.Execute(null);
                }
            }
            return false;
        }

        protected override void OnDisappearing()
        {
            // The carousel is disposed and the field is set to null, so carouselView must not be
            // used after this runs.
            ControlTemplate = null;
            Content = null;
            carouselView.Dispose();
            carouselView.Content = null;
            ((TemplatedView)carouselView).ControlTemplate = null;
            carouselView = null;
            base.OnDisappearing();
        }
    }
}
