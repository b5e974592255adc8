/*
 * Shows a compiled XAML drawer whose bindings use the given filters view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.Filters
{
    [XamlCompilation (XamlCompilationOptions .Compile )]
    public partial class FiltersDrawer : Drawer
    {

        public FiltersDrawer(FiltersViewModel vm) : base ()
        {
            // Set before loading, so XAML bindings already see the view model.
            BindingContext = vm;
            InitializeComponent();
        }
    }
}
