/*
 * Popup page where the user picks export options for a reserves sheet, bound to the view model it
 * receives. The constructor creates its commands before loading the XAML, so the markup finds them
 * when it binds. Scrolling shows a white gradient only while content remains below, and the
 * hardware back button is ignored, so the popup closes through its commands.
 */
using BatMobile.Export.Options.Template;
using BatMobile.Services;
using PCLStorage;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using GradientStop = Xamarin.Forms.PancakeView.GradientStop;
using GradientStopCollection = Xamarin.Forms.PancakeView.GradientStopCollection;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservesFicheExportOptionsPopup : TemplatedPopupPage
    {
        public MutexAsyncCommand OpenTemplateActionsCommand { get; set; }

        /// <summary>The options' tile (their text and their selection), one for each selector.</summary>
        public DataTemplate OptionItemTemplate => new DataTemplate(createChoiceItemContent);

        public ReservesFicheExportOptionsPopup(ReservesFicheExportOptionsViewModel vm)
        {
            BindingContext = vm;

            CloseCommand = new MutexAsyncCommand(async () =>
            {
                await DisplayPopupService.Instance.CloseTopPopupAsync();
            });

            OpenTemplateActionsCommand = new MutexAsyncCommand(OpenTemplateActionsAsync);

            // Must run after the commands are set: OpenTemplateActionsCommand has no change
            // notification, so a binding made earlier would keep null.
            InitializeComponent();
        }

        private async System.Threading.Tasks.Task OpenTemplateActionsAsync()
        {
            // Without a location service, the popup is anchored at (0,0).
            Point location = DependencyService.Get<ILocationSpotter>()?.GetCoordinates(secondaryActionsButton) ?? new Point();

            var templateActionsPopup = new SecondaryExportActionsPopup(BindingContext as ReservesExportOptionsViewModel, location);

            await DisplayPopupService.Instance.PushPopupAsync(templateActionsPopup);
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (sender is ScrollView scrollView)
            {
                // Calculez la limite de défilement
                double maxScroll = scrollView.ContentSize.Height - scrollView.Height;

                // The 1-unit margin absorbs fractional offsets: with ContentSize 1200 and Height
                // 400, maxScroll is 800, so ScrollY 799.5 already counts as the end.
                if (maxScroll <= e.ScrollY + 1)
                {
                    // Si le défilement est à sa fin, supprimer le dégradé
                    pancakeGradient.BackgroundGradientStops.Clear();
                }
                else
                {
                    // Si le contenu est défili et le dégradé a été retirer, appliquer le dégradé
                    if (pancakeGradient.BackgroundGradientStops == null || !pancakeGradient.BackgroundGradientStops.Any())
                    {
                        pancakeGradient.BackgroundGradientStops = new GradientStopCollection
                        {
                            new GradientStop { Color = Color.FromHex("00FFFFFF"), Offset = 0.0f },
                            new GradientStop { Color = Color.FromHex("FFFFFF"), Offset = 1.0f }
                        };
                    }
                }
            }
        }

        private void Selector_SizeChanged(object sender, EventArgs e)
        {
            // Recomputes the expander's height whenever a selector's size changes.
            baseInfosExpander.ForceUpdateSize();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so it does not close the popup.
            return true;
        }
    }
}
