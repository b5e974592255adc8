/*
 * Returns to the previous page a flag telling whether reserves changed while the dashboard list
 * was open.
 */
using BatMobile.Skeleton.Navigation;

namespace BatMobile.Site.Reserve.ReservesList
{
    public class DashboardUpdateParameter : INavigationParameter
    {
        public bool HasChanged { get; set; }

        public DashboardUpdateParameter(bool hasChanged)
        {
            HasChanged = hasChanged;
        }
    }
}
