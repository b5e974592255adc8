/*
 * Shows one site in the synchronization progress view: the base gets the site's name and the Site
 * type, and SiteId reads the stored model's Id.
 */
using BatMobile.Site;

namespace BatMobile.Skeleton.Synchronization.Progression
{
    public class SiteSynchroProgressionViewModel : SynchroItemProgressionViewModel
    {
        private readonly SiteModel _site;

        public SiteSynchroProgressionViewModel(SiteModel site) : base(site.SiteInfos.Name, SynchroItemType.Site)
        {
            _site = site;
        }

        public string SiteId => _site.Id;
    }
}
