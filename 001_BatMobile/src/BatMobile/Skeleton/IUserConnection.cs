/*
 * Contract for the stored user session: id, name, SpaceDto, encrypted refresh token, language and
 * custom color. SetInfos fills all of these except the language, which SetLanguage sets on its
 * own. Save persists the session asynchronously, Erase clears it, and CanConnect gives a
 * synchronous check.
 */
using System;
using System.Threading.Tasks;
using BatMobile.SDK.Utils.Security;
using BatMobile.Skeleton.Spaces;
using Xamarin.Forms;

namespace BatMobile.Skeleton
{
    public interface IUserConnection
    {
        string UserId
        {
            get; set;
        }

        string Username
        {
            get; set;
        }

        SpaceDto Space
        {
            get; set;
        }

        EncryptedString RefreshToken
        {
            get; set;
        }

        string UserLanguage
        {
            get; set;
        }

        Color CustomColor
        {
            get; set;
        }

        Task Erase();

        void SetInfos(string userId, string username, SpaceDto space, EncryptedString refreshToken, Color custom);

        void SetLanguage(string lang);

        bool CanConnect();

        Task Save();

        /// <summary>
        /// Marked Obsolete, so any code that uses this property gets a warning.
        /// </summary>
        [Obsolete]
        EncryptedString Password
        {
            get; set;
        }
    }
}
