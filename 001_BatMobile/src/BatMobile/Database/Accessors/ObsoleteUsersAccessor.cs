/*
 * Looks up a stored User record by its Username, as kept under the obsolete user model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;

namespace BatMobile.Database.Accessors
{
    [Obsolete]
    public static class ObsoleteUsersAccessor
    {
        [Obsolete]
        public async static Task<User> GetObsoleteUserAsync(string username)
        {
            // Only the first match is used. With no match, id is null and is passed to GetAsync
            // unchanged.
            var id = (await UserSpaceDatabaseManager.Instance.Query<string>($"SELECT Id FROM User WHERE Username = '{username?.Replace("'", "''")}'").NoSync()).FirstOrDefault();

            return await LazySerialization.GetAsync<User>(id).NoSync();
        }
    }
}
