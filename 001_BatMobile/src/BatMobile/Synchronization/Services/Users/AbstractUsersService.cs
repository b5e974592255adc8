/*
 * Reads abstract users with a GET on the users v2 path plus abstractusers, and subclasses append
 * further segments. The constructor passes the source id to the base with null as the second
 * argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Users;

namespace BatMobile.Synchronization.Services.Users
{
    public class AbstractUsersService : SpacedService
    {
        private static readonly string ABSTRACTUSERS = "abstractusers";

        protected override string RelativeUrl =>
            UrlBuilder.Combine(WSConsts.REFERENTIEL_USERS_V2, ABSTRACTUSERS);

        public AbstractUsersService(string spaceSourceId) : base(spaceSourceId, null)
        {
        }

        public async Task<IEnumerable<AbstractUserDto>> GetAbstractUsersAsync() =>
            await GetAsync<IEnumerable<AbstractUserDto>>();
    }
}
