/*
 * Builds a XAML-compiled drawer whose view model goes to the FilterDrawer base.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Loc;

namespace BatMobile.Dashboard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StringFilterDrawer : FilterDrawer
	{
		public StringFilterDrawer(DashboardStringFilterViewModel vm)
            : base(vm) 
		{
            // Loads the compiled XAML after the base constructor has taken the view model.
            InitializeComponent();
		}
	}
}
