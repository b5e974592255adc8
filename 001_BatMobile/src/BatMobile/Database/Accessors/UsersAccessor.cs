/*
 * Looks up users kept in the AbstractUserDto and ClientFinalDto tables. Ids come from the
 * user-space database, and the objects are loaded through LazySerialization. Key lookups try
 * AbstractUserDto first and fall back to ClientFinalDto, and the full listing puts AbstractUserDto
 * results before ClientFinalDto ones.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Database.Accessors
{
    public static class UsersAccessor
    {
        public static async Task<AbstractUserDto> GetUserByIdAsync(string userId) =>
            await LazySerialization.GetAsync<AbstractUserDto>(userId).NoSync();

        public static async Task<AbstractUserDto> GetAbstractUserByKeyAsync(string userKey)
        {
            // The key goes into the SQL text with each single quote doubled, so a'b becomes
            // 'a''b'. If no row matches, FirstOrDefault gives a null id, which is still passed to
            // GetAsync.
            var userId = (await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM AbstractUserDto WHERE UserKey = '{userKey?.Replace("'", "''")}'").NoSync()).FirstOrDefault();
            return await LazySerialization.GetAsync<AbstractUserDto>(userId);
        }

        public static async Task<ClientFinalDto> GetClientFinalUserByKeyAsync(string userKey)
        {
            var userId = (await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM ClientFinalDto WHERE UserKey = '{userKey?.Replace("'", "''")}'").NoSync()).FirstOrDefault();
            return await LazySerialization.GetAsync<ClientFinalDto>(userId);
        }

        public static async Task<AbstractUserDto> GetUserByKeyAsync(string userKey)
        {
            var user = await GetAbstractUserByKeyAsync(userKey).NoSync();
            // The fallback runs only when the first lookup returns null, so a key found in both
            // tables resolves to the AbstractUserDto row.
            if (user == null)
                user = await GetClientFinalUserByKeyAsync(userKey).NoSync();
            return user;
        }

        public static async Task<IEnumerable<AbstractUserDto>> GetAllUsersAsync()
        {
            var abstractIds = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(AbstractUserDto));
            var clientFinalIds = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(ClientFinalDto));
            return (await LazySerialization.GetBulkAsync<AbstractUserDto>(abstractIds)).Concat(await LazySerialization.GetBulkAsync<ClientFinalDto>(clientFinalIds)).ToList();
        }

        public static async Task<UserDto> GetCurrentUserAsync()
        {
            // The current user's id comes from the database manager's Infos.User value.
            return await LazySerialization.GetAsync<UserDto>(UserSpaceDatabaseManager.Instance.Infos.User).NoSync();
        }
    }
}
