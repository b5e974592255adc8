/*
 * Carries a site id through navigation, plus a settable flag saying whether the site structure
 * changed.
 */
using BatMobile.Skeleton.Navigation;

namespace BatMobile.Modules
{
    public class SiteNavigationParameter : INavigationParameter
    {
        public bool HasSiteStructureChanged { get; set; } = false;

        public string SiteId { get; }

        public SiteNavigationParameter(string siteId)
        {
            SiteId = siteId;
        }
    }
}
