/*
 * Lazily adds a wizard selector form to the main grid once a bindable boolean becomes true, and
 * can reset its scroll view to the top. The selector is created once and cached, so later true
 * values never add a second copy.
 */
using System.Threading.Tasks;
using BatMobile.Site;
using BatMobile.Site.Reserve;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace BatMobile.Site.Reserve.FormTabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DescriptionTabView : ContentView
    {
        /// <summary>
        /// Stays null until the first true value; the handler's null check relies on this to avoid
        /// duplicate children.
        /// </summary>
        private WizardPtcSelectorForm _wizardPtcSelector;

        public bool IsPtcSelectorOpened
        {
            get => (bool) GetValue(IsPtcSelectorOpenedProperty);
            set => SetValue(IsPtcSelectorOpenedProperty, value);
        }

        public DescriptionTabView()
        {
            InitializeComponent();
        }

        private static void OnWizardPtcSelectorOpened(BindableObject bindable, object oldValue, object newValue)
        {
            var myForm = bindable as DescriptionTabView;

            if (myForm != null)
                if ((bool) newValue && myForm._wizardPtcSelector == null)
                {
                    myForm._wizardPtcSelector = new WizardPtcSelectorForm();
                    // Occupies column 0, row 0, spanning one cell.
                    myForm.mainGrid.Children.Add(myForm._wizardPtcSelector, 0, 1, 0, 1);
                    myForm._wizardPtcSelector.WizardOpened = true;
                }
        }
        
        public async Task ResetScroll()
        {
            // The false argument makes the jump to the top instant, with no animation.
            await scrollView.ScrollToAsync(0, 0, false);
        }
    }
}
