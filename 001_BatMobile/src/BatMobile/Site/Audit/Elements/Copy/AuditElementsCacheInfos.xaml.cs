/*
 * Popup page that shows audit element item details by binding its XAML layout to the view model it
 * is given.
 */
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Elements.Copy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditElementsCacheInfos : TemplatedPopupPage
    {

        public AuditElementsCacheInfos(AuditElementItemInfosViewModel aeiivm)
        {
            // Child elements inherit this binding context, so their XAML bindings read from the
            // passed view model.
            this.BindingContext = aeiivm;
            InitializeComponent();
        }
    }
}
