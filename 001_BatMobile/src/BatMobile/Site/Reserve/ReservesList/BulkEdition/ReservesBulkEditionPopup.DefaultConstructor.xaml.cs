using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.ReservesList.BulkEdition
{
	public partial class ReservesBulkEditionPopup
	{
		/// <summary>
		/// Code-behind only; layout and bindings come from the XAML, field templates from SetFieldsTemplates.
		/// </summary>
		public ReservesBulkEditionPopup()
		{
			// Must run first: builds the controls and resources that the XAML declares.
			InitializeComponent();
			SetFieldsTemplates();
		}
	}
}
