/*
 * Presents export options for audit elements as a popup that shares one view model with its child
 * views and with a secondary actions popup. The constructor wires the close and actions commands,
 * loads the XAML, then fills the form holder with a form list built from a template. Scrolling
 * shows a white fade over the content until the bottom is reached.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Export.Options.Template;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Point = Xamarin.Forms.Point;
using GradientStop = Xamarin.Forms.PancakeView.GradientStop;
using GradientStopCollection = Xamarin.Forms.PancakeView.GradientStopCollection;

namespace BatMobile.Site.Audit.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditElementsExportOptionsPopup : TemplatedPopupPage
    {
        public MutexAsyncCommand OpenTemplateActionsCommand { get; set; }

        /// <summary>The options' tile (their text and their selection), one for each selector.</summary>
        public DataTemplate OptionItemTemplate => new DataTemplate(() => new ExportOptionItemTemplate().LoadDataTemplate());

        public AuditElementsExportOptionsPopup(AuditElementsExportOptionsViewModel vm)
        {
            BindingContext = vm;
            CloseCommand = new MutexAsyncCommand(() => DisplayPopupService.Instance.ClosePopupAsync(this));
            OpenTemplateActionsCommand = new MutexAsyncCommand(OpenTemplateActionsAsync);
            // This must run before the next line, because the XAML load is what makes formsHolder
            // available to assign.
            InitializeComponent();
            // The form list gets this popup as its root and an empty parent value array, so it
            // starts from the top level.
            formsHolder.Content = (View)new FormListTemplate { root = this, parentValues = new object[0] }.LoadDataTemplate();
        }

        private async Task OpenTemplateActionsAsync()
        {
            // If no location service is registered, or it returns null, the actions popup opens at
            // the default point (0,0).
            var location = DependencyService.Get<ILocationSpotter>()?.GetCoordinates(secondaryActionsButton) ?? default;

            var actionsPopup = new SecondaryExportActionsPopup(BindingContext as AuditElementsExportOptionsViewModel,
                location);

            await DisplayPopupService.Instance.PushPopupAsync(actionsPopup);
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (sender is ScrollView scrollView)
            {
                // This is the furthest the view can scroll: with 1000 of content in a 600-high
                // view, it is 400.
                var scroll = scrollView.ContentSize.Height - scrollView.Height;
                // A 1 pixel tolerance treats ScrollY of 399 or more as the bottom, where the fade
                // is removed.
                if (scroll <= (e.ScrollY + 1))
                {
                    pancakeGradient.BackgroundGradientStops.Clear();
                    return;
                }

                // The stops are rebuilt only when they are missing or empty, so they are not
                // reallocated on every scroll event.
                if (pancakeGradient.BackgroundGradientStops == null ||
                    !pancakeGradient.BackgroundGradientStops.Any())
                {
                    pancakeGradient.BackgroundGradientStops = new GradientStopCollection
                    {
                        new GradientStop
                        {
                            // The fade runs from fully transparent white to opaque white.
                            Color = Color.FromHex("00FFFFFF"),
                            Offset = 0
                        },
                        new GradientStop
                        {
                            Color = Color.FromHex("FFFFFF"),
                            Offset = 1
                        }
                    };
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the popup closes only through
            // CloseCommand.
            return true;
        }
    }
}
