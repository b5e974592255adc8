using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPopup : TemplatedPopupPage
    {
		/// <summary>
		/// vm supplies ContactActions for the list; entries whose Command is disabled are hidden.
		/// </summary>
		public ContactPopup(ContactPopupViewModel vm)
		{
			// Set binding context by vm argument
			BindingContext = vm;

			// Create all UI Controls
			InitializeComponent();
		}
    }
}
