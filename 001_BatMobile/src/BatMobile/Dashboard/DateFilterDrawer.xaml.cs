/*
 * A FilterDrawer view with compiled XAML, built from a DashboardDateFilterViewModel handed to its
 * base constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateFilterDrawer : FilterDrawer
    {
        public DateFilterDrawer(DashboardDateFilterViewModel vm) : base(vm)
        {
            // Loads this drawer's compiled XAML layout.
            InitializeComponent();
        }
    }
}
