/*
 * Saves an imported user as the current user. It first resets synchronization versions when the
 * stored current user was a subcontractor and the new one is not. The space used for both checks
 * is the given id, or else the session's space source id.
 */
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Database.Migration;
using BatMobile.Utils;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Users
{
    public static class CurrentUserServices
    {
        public static async Task SaveCurrentUserForImportAsync(UserDto newCurrentUser, string spaceSourceId = null)
        {
            UserDto oldCurrentUser = await UsersAccessor.GetCurrentUserAsync().NoSync();
            // This is null when no current user is stored, which skips the reset below.
            ApplicationStatus? oldCurrentUserType = oldCurrentUser? .GetUserType(spaceSourceId ?? ApplicationServices.Session?.Space?.SourceId);

            // If the new side comes out null, for instance because no new user is given, it counts
            // as a change away from Subcontractor.
            if (oldCurrentUserType.HasValue &&
                oldCurrentUserType == ApplicationStatus.Subcontractor &&
                newCurrentUser? .GetUserType(spaceSourceId ?? ApplicationServices.Session?.Space?.SourceId) != oldCurrentUserType)
            {
                await VersionSynchroSiteMigrator.InitSynchroVersions().NoSync();
            }

            await newCurrentUser.SaveForImport().NoSync();
        }
    }
}
