/*
 * Supplies the site list through one lazily created, process-wide instance. All sites come from
 * the sites accessor. The available list keeps only those sites whose serialized state reports
 * them as available.
 */
using BatMobile.Database.Accessors;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Skeleton.Model;
using BatMobile.Site;
using BatMobile.Skeleton.Synchronization;

namespace BatMobile.Main
{
    public class MainModel : ProjectCollectionBase<SiteModel>
    {
        private static volatile MainModel _instance;
        private static object _instanceLock = new object();

        /// <summary>
        /// Override that builds a new site model for the given id.
        /// </summary>
        protected override SiteModel CreateProject(string id)
        {
            return new SiteModel(id);
        }

        public override async Task<IEnumerable<SiteModel>> GetProjectListAsync()
        {
            return await SitesAccessor.GetSitesAsync();
        }
        public async Task<IEnumerable<SiteModel>> GetProjectListAvailableAsync()
        {
            // The state helper is fetched once before the loop, so every site is checked against
            // the same helper instance.
            var sitesStateHelper = await SerializedSiteStates.GetInstanceAsync();
            var result = new List<SiteModel>();
            foreach (var site in await SitesAccessor.GetSitesAsync())
                if (sitesStateHelper.GetState(site.Id).IsSiteAvailable())
                    result.Add(site);
            return result;
        }

        public static MainModel Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists.
                // The inner check stops two racing threads from each creating one. Volatile makes
                // the stored reference visible to other threads.
                if (_instance == null)
                    lock (_instanceLock)
                        if (_instance == null)
                            _instance = new MainModel();

                return _instance;
            }
        }
    }
}
