/*
 * Abstract drawer base that takes its binding context from the given filter view model.
 */
using BatMobile.SDK.Controls;

namespace BatMobile.Dashboard
{
    public abstract class FilterDrawer : Drawer
    {
        public FilterDrawer(DashboardFilterViewModel vm)
        {
            BindingContext = vm;
        }
    }
}
