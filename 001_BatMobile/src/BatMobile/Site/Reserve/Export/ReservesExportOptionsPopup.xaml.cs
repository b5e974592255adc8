/*
 * Shows the reserves export options as a popup bound to a ReservesExportOptionsViewModel, whose
 * CancelExportCommand acts as the close action for both the cross and the back button. A command
 * opens SecondaryExportActionsPopup, passing it the same view model and the position of
 * secondaryActionsButton. While the view scrolls, the gradient on pancakeGradient is cleared at
 * the end of the scroll and rebuilt elsewhere, so a fade shows only while more content remains.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Export.Options.Template;
using BatMobile.Services;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using GradientStop = Xamarin.Forms.PancakeView.GradientStop;
using GradientStopCollection = Xamarin.Forms.PancakeView.GradientStopCollection;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservesExportOptionsPopup : TemplatedPopupPage
    {
        public MutexAsyncCommand OpenTemplateActionsCommand { get; set; }

        /// <summary>The options' tile (their text and their selection), one for each selector.</summary>
        public DataTemplate OptionItemTemplate => CreateOptionItemTemplate();

        public ReservesExportOptionsPopup(ReservesExportOptionsViewModel vm)
        {
            BindingContext = vm;
            //override default closeCommand: the cross cancels the export, which closes the popup
            CloseCommand = vm.CancelExportCommand;
            // Assigned before InitializeComponent, so the command already exists when the XAML is
            // built.
            OpenTemplateActionsCommand = new MutexAsyncCommand(OpenTemplateActionsAsync);

            InitializeComponent();
        }

        private async Task OpenTemplateActionsAsync()
        {
            // Without a registered ILocationSpotter, the popup is anchored at (0, 0).
            Point location = DependencyService.Get<ILocationSpotter>()?.GetCoordinates(secondaryActionsButton) ?? new Point();
            SecondaryExportActionsPopup actionsPopup = new SecondaryExportActionsPopup(BindingContext as ReservesExportOptionsViewModel, location);
            await DisplayPopupService.Instance.PushPopupAsync(actionsPopup);
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (sender is ScrollView scrollView)
            {
                // The largest scroll offset. For example, with content 900 high and a view 600
                // high, this is 300. At ScrollY 299.5, 300 ≤ 300.5 clears the fade, because the
                // 1-unit slack absorbs fractional offsets.
                double childTotalHeight = scrollView.ContentSize.Height - scrollView.Height;

                if (childTotalHeight <= e.ScrollY + 1)
                {
                    pancakeGradient.BackgroundGradientStops.Clear();
                }
                else
                {
                    // Rebuilt only when empty, so each scroll event does not replace the
                    // collection.
                    if (pancakeGradient.BackgroundGradientStops == null || !pancakeGradient.BackgroundGradientStops.Any())
                    {
                        // Runs from fully transparent white at 0 to opaque white at 1.
                        pancakeGradient.BackgroundGradientStops = new GradientStopCollection
                        {
                            new GradientStop {Color = Color.FromHex("00FFFFFF"), Offset = 0.0f},
                            new GradientStop {Color = Color.FromHex("FFFFFF"), Offset = 1.0f}
                        };
                    }
                }
            }
        }

        /// <summary>
        /// The back press cancels the export as the cross does (true: the popup closes itself).
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            CloseCommand.Execute(null);
            return true;
        }
    }
}
