/*
 * Loads user groups through LazySerialization, using either every id read from the UserGroup table
 * or ids the caller supplies.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Database.Accessors
{
    public static class UserGroupsAccessor
    {
        public static async Task<IEnumerable<UserGroup>> GetUserGroupsAsync()
        {
            var userGroupsIds = await UserSpaceDatabaseManager.Instance.Query("SELECT Id FROM UserGroup").NoSync();
            return await LazySerialization.GetBulkAsync<UserGroup>(userGroupsIds).NoSync();
        }

        /// <summary>
        /// Skips the table query and passes the caller's ids straight to the bulk load.
        /// </summary>
        public static async Task<IEnumerable<UserGroup>> GetUserGroupsAsync(IEnumerable<string> ids) =>
            await LazySerialization.GetBulkAsync<UserGroup>(ids).NoSync();
    }
}
