/*
 * Refreshes two local user tables, abstract users and then client final users, from services keyed
 * by the current space's source id. Each table is wiped and reloaded only when its service returns
 * a non-empty list; a null or empty response leaves the local data as it was. If the session's
 * current user appears among the abstract users, a clone of that entry is saved as the current
 * user and set on the session.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization.Exceptions;
using BatMobile.Skeleton.Users;
using System.Threading.Tasks;
using BatMobile.Utils;
using System.Linq;
using Xamarin.Essentials;
using System;
using BatMobile.Database;
using BatMobile.SkeletonImpl.Authentication;
using BatMobile.Synchronization.Services.Users;
using BatMobile.CouchDB.Exceptions;

namespace BatMobile.Skeleton.Synchronization.Users
{
    public class UsersSynchronizer
    {
        private async Task SynchronizeAbstractUsersAsync()
        {
            var abstractUsersService = new AbstractUsersService(ApplicationServices.Session.Space.SourceId);
            var abstractUsers = await abstractUsersService.GetAbstractUsersAsync().NoSync();

            if (abstractUsers?.Any() == true)
            {
                // The delete runs before the bulk save, so the table ends up mirroring exactly the
                // list just fetched.
                await UserSpaceDatabaseManager.Instance.DeleteAllAsync<AbstractUserDto>();
                await GenericSaver.SaveOrUpdateBulkForImport(abstractUsers).NoSync();

                // Update current session user if present
                var currentAbstractUser = abstractUsers.FirstOrDefault(au => string.Equals(au.Id, ApplicationServices.Session.CurrentUser.Id));
                // The id comparison is ordinal and null-safe, and only one matching entry (the
                // first) is used.
                if (currentAbstractUser is not null)
                {
                    var user = currentAbstractUser.Clone();
                    await CurrentUserServices.SaveCurrentUserForImportAsync(user).NoSync();
                    await ApplicationServices.Session.SetUserAsync(user);
                }
            }
        }

        private async Task SynchronizeClientFinalUsersAsync()
        {
            var clientFinalUsersService = new ClientFinalUsersService(ApplicationServices.Session.Space.SourceId);
            var clientFinalUsers = await clientFinalUsersService.GetClientFinalUsersAsync().NoSync();

            if (clientFinalUsers?.Any() == true)
            {
                await UserSpaceDatabaseManager.Instance.DeleteAllAsync<ClientFinalDto>();
                await GenericSaver.SaveOrUpdateBulkForImport(clientFinalUsers).NoSync();
            }
        }

        /// <summary>
        /// Abstract users are synchronized first; if that throws, client final users are not
        /// synchronized.
        /// </summary>
        public async Task SynchronizeAsync()
        {
            await SynchronizeAbstractUsersAsync().NoSync();
            await SynchronizeClientFinalUsersAsync().NoSync();
        }
    }
}
