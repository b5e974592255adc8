/*
 * Checks a candidate password with a PUT of a PasswordDto as JSON to the users v2
 * validatecredentials path. It returns whether the response status is a success rather than
 * reading a body.
 */
using System.Net.Http;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SkeletonImpl.Users.Edition;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.Users
{
    public class PasswordValidationService : UsersServiceBase
    {
        private static readonly string VALIDATE_CREDENTIALS = "validatecredentials";

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, VALIDATE_CREDENTIALS);

        public async Task<bool> ValidatePasswordAsync(string newPassword)
        {
            return await GetIsSuccessCodeAsync(null, HttpMethod.Put, JObject.FromObject(new PasswordDto(newPassword)));
        }
    }
}
