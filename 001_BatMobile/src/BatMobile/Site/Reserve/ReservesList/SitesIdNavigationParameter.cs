/*
 * Carries site ids back through navigation, copying the given sequence so later changes to the
 * source do not affect it.
 */
using System.Collections.Generic;
using BatMobile.Skeleton.Navigation;

namespace BatMobile.Site.Reserve.ReservesList
{
    public class SitesIdNavigationParameter : INavigationParameter
    {
        public List<string> ListSitesId { get; }

        public SitesIdNavigationParameter(IEnumerable<string> listSitesId)
        {
            ListSitesId = new List<string>(listSitesId);
        }
    }
}
