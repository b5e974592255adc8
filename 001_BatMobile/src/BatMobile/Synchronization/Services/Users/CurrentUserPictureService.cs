/*
 * Manages the current user's picture at the currentuser picture path. A DELETE removes it and a
 * file PUT uploads one with the given content type; both read back a UserDto.
 */
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Users;

namespace BatMobile.Synchronization.Services.Users
{
    public class CurrentUserPictureService : CurrentUserServiceBase
    {
        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, "picture");

        public async Task<UserDto> DeletePictureAsync()
        {
            return await DeleteAsync<UserDto>();
        }

        public async Task<UserDto> PutPictureAsync(string filePath, string contentType)
        {
            return await PutFileAsync<UserDto>(filePath, null, contentType);
        }
    }
}
