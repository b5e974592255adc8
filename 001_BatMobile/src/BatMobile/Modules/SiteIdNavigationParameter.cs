/*
 * Navigation parameter that carries only a site id, set once at construction.
 */
using BatMobile.Skeleton.Navigation;

namespace BatMobile.Modules
{
    public class SiteIdNavigationParameter : INavigationParameter
    {
        public string SiteId { get; }

        public SiteIdNavigationParameter(string siteId)
        {
            SiteId = siteId;
        }
    }
}
