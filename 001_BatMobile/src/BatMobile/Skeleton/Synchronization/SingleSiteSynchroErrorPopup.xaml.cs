/*
 * Shows a popup reporting one site's synchronization status, built from the parameter passed to
 * the constructor.
 */
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Synchronization {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleSiteSynchroErrorPopup : TemplatedPopupPage
    {
        private SingleSiteSynchroParameter _parameter;

        protected SingleSiteSynchroParameter Parameter
        {
            get => _parameter;

            set
            {
                _parameter = value;
                // Raising the null name after StatusText signals every property as changed, so all
                // bindings on the page refresh.
                OnPropertyChanged(nameof(StatusText));
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Empty when no parameter is set; otherwise the status message formatted with the site
        /// name.
        /// </summary>
        public string StatusText => Parameter?.Status.GetMessage(Parameter.Name) ?? string.Empty;

        public SingleSiteSynchroErrorPopup(SingleSiteSynchroParameter parameter)
        {
            InitializeComponent();

            Parameter = parameter;
        }
    }
}
