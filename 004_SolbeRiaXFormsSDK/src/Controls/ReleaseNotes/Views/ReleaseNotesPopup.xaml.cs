/*
 * Displays release notes bound to a ReleaseNotesViewModel and forwards swipes from its summary and
 * release views to the carousel's swipe command. A background tap closes the popup through the
 * view model's command, and disappearing tears down the template, content and carousel.
 */
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReleaseNotesPopup : TemplatedPopupPage
    {
        public static readonly BindableProperty CurrentTitleAnimationProperty = BindableProperty.Create(nameof(CurrentTitleAnimation), typeof(string), typeof(ReleaseNotesPopup));
        public string CurrentTitleAnimation
        {
            get => (string)GetValue(CurrentTitleAnimationProperty);
            set => SetValue(CurrentTitleAnimationProperty, value);
        }

        public ReleaseNotesPopup(ReleaseNotesViewModel VM)
        {
            // The view model is assigned before InitializeComponent, so XAML bindings resolve
            // against it as soon as the page loads.
            this.BindingContext = VM;
            InitializeComponent();
        }

        void SummaryView_SwipeChanged(object sender, SolbeRia.XForms.SDK.Controls.Interactive.SwipeEventArgs e)
        {
            // Both swipe handlers forward the same direction, and a null SwipCommand ignores the
            // swipe.
            carouselView.SwipCommand?.Execute(e.Direction);
        }

        void ReleaseView_SwipeChanged(object sender, SolbeRia.XForms.SDK.Controls.Interactive.SwipeEventArgs e)
        {
            carouselView.SwipCommand?.Execute(e.Direction);
        }

        protected override bool OnBackgroundClicked()
        {
            ReleaseNotesViewModel VM = BindingContext as ReleaseNotesViewModel;

            if (VM != null)
            {
                // A missing command, or a CanExecute of false, leaves the popup open.
                if (VM.ClosePopupCommand?.CanExecute(null) ?? false)
                {
                    VM.ClosePopupCommand.Execute(null);
                }
            }

            // Returns false whether or not the command ran.
            return false;
        }

        protected override void OnDisappearing()
        {
            // The template and content are cleared first, then the carousel is disposed and
            // detached, and base.OnDisappearing runs last.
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
