/*
 * Holds the current user, the selected space and the settings loaded for them. Sessions come only
 * from the two static factories, because the constructor is private. Both factories load the
 * space-wide settings and then the user's settings by UserKey. The demo factory substitutes a
 * space whose only data is the DEMO_SPACE source id and sets IsDemoSession. SetUserAsync reloads
 * both kinds of settings, while SetSpaceAsync reloads only the space settings.
 */
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Users;
using System;
using System.Threading.Tasks;
using BatMobile.Utils;
using System.Data.Common;

namespace BatMobile.Skeleton.Authentication
{
    public class Session
    {
        public static readonly string DEMO_USERID = "demo_id";
        public static readonly string DEMO_SPACE = "demo_space";

        public UserDto CurrentUser { get; private set; }
        public SpaceDto Space { get; private set; }
        public UserSpaceSettings UserSpaceSettings { get; private set; }
        public UserSettings UserSettings { get; private set; }

        public bool IsDemoSession { get; private set; }

        /// <summary>
        /// Private, so only the factories can create a session, and they set all five properties
        /// before returning it.
        /// </summary>
        Session() { }

        async Task UpdateSpaceSettingsAsync()
        {
            this.UserSpaceSettings = await UserSpaceSettings.GetCurrentSettingsAsync().NoSync();
        }

        async Task UpdateUserSettingsAsync(string userKey)
        {
            this.UserSettings = await UserSettings.GetCurrentSettingsAsync(userKey).NoSync();
        }

        public static async Task<Session> GetNewSessionAsync(UserDto user, SpaceDto space)
        {
            var session = new Session();
            session.CurrentUser = user;
            session.Space = space;
            session.UserSpaceSettings = await UserSpaceSettings.GetCurrentSettingsAsync().NoSync();
            session.UserSettings = await UserSettings.GetCurrentSettingsAsync(user.UserKey).NoSync();
            session.IsDemoSession = false;
            return session;
        }

        public static async Task<Session> GetNewDemoSessionAsync(UserDto user)
        {
            var session = new Session();
            session.CurrentUser = user;
            // GetCurrentUserProfil later passes this source id to GetUserType.
            session.Space = new SpaceDto { SourceId = DEMO_SPACE };

            session.UserSpaceSettings = await UserSpaceSettings.GetCurrentSettingsAsync().NoSync();
            session.UserSettings = await UserSettings.GetCurrentSettingsAsync(user.UserKey).NoSync();
            
            session.IsDemoSession = true;
            return session;
        }
        
        /// <summary>
        /// CurrentUser is replaced before the reloads run, so a null user fails at the UserKey
        /// lookup after the old user is already gone.
        /// </summary>
        public async Task SetUserAsync(UserDto user)
        {
            this.CurrentUser = user;

            await this.UpdateSpaceSettingsAsync().NoSync();
            await this.UpdateUserSettingsAsync(user.UserKey).NoSync();
        }
        /// <summary>
        /// User settings are kept as they are, since they depend only on the user's key.
        /// </summary>
        public async Task SetSpaceAsync(SpaceDto space)
        {
            this.Space = space;

            await this.UpdateSpaceSettingsAsync().NoSync();
        }

        /// <summary>
        /// Needs both CurrentUser and Space to be set, because the profile is resolved for this
        /// space's source id.
        /// </summary>
        public ApplicationStatus GetCurrentUserProfil()
        {
            return this.CurrentUser.GetUserType(this.Space.SourceId);
        }
    }
}
