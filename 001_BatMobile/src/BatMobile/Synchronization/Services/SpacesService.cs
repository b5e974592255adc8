/*
 * Lists the current user's spaces with a GET on the users v2 path plus currentuser and spaces,
 * read as SpaceDto items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Skeleton.Spaces;
using BatMobile.SDK.Utils;
using BatMobile.Synchronization.Services.Users;

namespace BatMobile.Synchronization.Services
{
    public class SpacesService : CurrentUserServiceBase
    {
        private static readonly string SPACES = "spaces";

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, SPACES);

        public async Task<IEnumerable<SpaceDto>> GetSpacesAsync() => await base.GetAsync<IEnumerable<SpaceDto>>();
    }
}
