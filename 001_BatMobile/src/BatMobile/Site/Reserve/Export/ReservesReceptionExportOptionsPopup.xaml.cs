/*
 * Code-behind for a popup that sets reception export options: it binds the view model, routes
 * closing to the view model's end-process command and builds the signatories expander's content in
 * code. Expanders are re-measured after a short delay whenever their content changes, from the
 * FCBExpanded setter or a reception choice change. A footer gradient fades over the scrolled
 * content and disappears at the bottom. The hardware back button is swallowed.
 */
using Humanizer;
using PCLStorage;
using SolbeRia.Annotations;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using Stubble.Core.Builders;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using GradientStop = Xamarin.Forms.PancakeView.GradientStop;
using GradientStopCollection = Xamarin.Forms.PancakeView.GradientStopCollection;
using Xamarin.Forms.Xaml;


namespace BatMobile.Site.Reserve.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservesReceptionExportOptionsPopup : TemplatedPopupPage
    {
        /// <summary>
        /// Composite format string; the signatory's number fills {0}.
        /// </summary>
        public static string SignatoryItemWording => Wording.Business.signatory + " {0}";
        public static string SignatoryLotEntrepriseItemWording =>
            Wording.Business.signatory + " 3"
            + " (" + Wording.Business.lotentrepriseTitle + ")";

        /// <summary>Si la vue qui contient les 3 FCB est déployée</summary>
        private bool _fcbExpanded = false;
        /// <summary>
        /// Setting this notifies bindings, then starts an expander resize without waiting for it.
        /// </summary>
        public bool FCBExpanded
        {
            get => _fcbExpanded;
            set
            {
                _fcbExpanded = value;
                OnPropertyChanged();
                _ = ForceUpdateSignatoriesExpanderSize();
            }
        }

        public ReservesReceptionExportOptionsPopup(ReservesReceptionExportOptionsViewModel vm)
        {
            BindingContext = vm;
            // Waits 100 ms before ending the process with false.
            CloseCommand = new MutexAsyncCommand(async () => {
                await Task.Delay(100);
                // Closing ends the process as the cancel button does; the view model keeps the
                // chosen options.
                vm.EndProcessCommand.Execute(false);
            });
            // Must run before signatoriesList and signatoriesExpander are used, since it creates
            // those named elements.
            InitializeComponent();
            // The signatories with the trade's contractor panel, as its piece builds them; the rows are the XAML list's, whose
            // items number them: that list, out of the tree, keeps the popup's view model.
            signatoriesList.BindingContext = vm;
            signatoriesExpander.Content = (View)CreateSignatoriesOptionsContent();
        }

        /// <summary> Force l'Expander des signataires à se redimensionner </summary>
        private async Task ForceUpdateSignatoriesExpanderSize()
        {
            // Waiting 50 ms lets the property change be handled before the expander measures
            // itself again.
            await Task.Delay(50);
            signatoriesExpander.ForceUpdateSize();
        }

        #region Gère le dégradé en pied de page

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (sender is ScrollView s)
            {
                // Largest reachable offset, e.g. content 1200 in an 800-high view gives 400; at
                // ScrollY 399.5, 400 <= 400.5 counts as the bottom.
                var max = s.ContentSize.Height - s.Height;

                if (max <= e.ScrollY + 1)
                {
                    pancakeGradient.BackgroundGradientStops.Clear();
                }
                else if(pancakeGradient.BackgroundGradientStops == null
                        || pancakeGradient.BackgroundGradientStops.Any() == false)
                {
                    // Rebuilt only when empty, so later scroll events don't recreate it; fades
                    // from transparent to opaque white.
                    pancakeGradient.BackgroundGradientStops = new GradientStopCollection()
                    {
                        new GradientStop() { Color = Color.FromHex("00FFFFFF"), Offset = 0f },
                        new GradientStop() { Color = Color.FromHex("FFFFFF"), Offset = 1f }
                    };
                }
            }
        }

        #endregion

        #region Force l'Expander des infos de base (moyen géo etc) à se redimensionner

        private async void ReceptionChoice_SelectionChanged(object sender, EventArgs e)
        {
            await Task.Delay(50);
            baseInfosExpander?.ForceUpdateSize();
        }

        #endregion

        #region Fermeture de la popup

        protected override bool OnBackButtonPressed() 
        {
            // Returning true marks the press as handled, so the popup stays open.
            return true;
        }

        #endregion
    }
}
