/*
 * Adds a user with a PUT of the given JSON to abstractuser/{userId}/, a path that replaces
 * RelativeUrl. The base gets the migration handler's source id once, at construction.
 * SpaceSourceId hides the inherited one and reads that id again on each access.
 */
using System.Threading;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SkeletonImpl.Users.Edition;
using Humanizer;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.Users
{
    public class AbstractUserService : SpacedService
    {
        private string UserRelativeUrl(string userId) => "abstractuser/{0}/".FormatWith(userId);

        protected override string RelativeUrl => "abstractuser";

        public new string SpaceSourceId => SpaceMigrationHandler.Instance.SourceId;

        public AbstractUserService() : base(SpaceMigrationHandler.Instance.SourceId)
        {
        }

        public async Task<StandardResponse> AddUserAsync(JObject data, string userId, CancellationToken token)
        {
            return await PutAsync<StandardResponse>(data, UserRelativeUrl(userId), null, token);
        }
    }
}
