/*
 * Reads and updates the current user at the users v2 currentuser path. The client config may be
 * supplied or left to the default.
 */
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Users;
using BatMobile.SkeletonImpl.Users.Edition;
using BatMobile.Utils;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.Users
{
    public class CurrentUserService : CurrentUserServiceBase
    {
        public CurrentUserService(IClientConfig clientConfig = null) : base(clientConfig)
        {
        }

        public async Task<UserDto> GetCurrentUserAsync()
        {
            return await GetAsync<UserDto>();
        }

        /// <summary>
        /// Posts only the fields that differ from originalUser by ordinal comparison. Changing just
        /// the first name sends {"firstname": new}, and changing nothing sends an empty object.
        /// </summary>
        public async Task<UserDto> UpdateCurrentUserAsync(UserDto originalUser, string newFirstName, string newLastName,
            string newEmail)
        {
            var json = new JObject();

            if (!string.Equals(newFirstName, originalUser.FirstName))
                json.Add("firstname", newFirstName);
            if (!string.Equals(newLastName, originalUser.LastName))
                json.Add("lastname", newLastName);
            if (!string.Equals(newEmail, originalUser.Email))
                json.Add("email", newEmail);

            return await PostAsync<UserDto>(json).NoSync();
        }
    }
}
