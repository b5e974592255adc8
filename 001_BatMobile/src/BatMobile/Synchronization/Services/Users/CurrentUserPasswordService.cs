/*
 * Changes the current user's password with a POST of a PasswordDto, converted to JSON, to the
 * users v2 path plus currentuser and credentials. The reply is read as a StandardResponse.
 */
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SkeletonImpl.Users.Edition;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.Users
{
    public class CurrentUserPasswordService : CurrentUserServiceBase
    {
        private static readonly string CREDENTIALS = "credentials";

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, CREDENTIALS);

        public async Task<StandardResponse> UpdateCurrentUserPasswordAsync(string newPassword)
        {
            return await PostAsync<StandardResponse>(JObject.FromObject(new PasswordDto(newPassword)));
        }
    }
}
