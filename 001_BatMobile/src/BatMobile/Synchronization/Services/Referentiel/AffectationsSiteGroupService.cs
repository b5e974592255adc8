/*
 * Site-group counterpart of the affectations reader. It GETs the v2 affectations path under
 * sitegroupservices and returns a dictionary of string keys to AffectationSiteGroup values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Spaces;
using BatMobile.Structure.Models.Affectations;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class AffectationsSiteGroupService : SpacedService
    {
        protected override string RelativeUrl => UrlBuilder.Combine("sitegroupservices", "v2", "affectations");

        public async Task<Dictionary<string, AffectationSiteGroup>> GetAffectationsAsync()
        {
            return await GetAsync<Dictionary<string, AffectationSiteGroup>>();
        }
    }
}
