/*
 * Opens pages of the licences web app through the third-party navigator, which the target name
 * "app-web-licences" selects. The invitations link appends "invitations" to the configured
 * licences URL, with an empty string given as the setting's fallback value.
 */
using System.Threading.Tasks;
using BatMobile.ResourceNavigation.Navigators;
using BatMobile.SDK.Utils;

namespace BatMobile.Licenses
{
    public class LicencesNavigator : ThirdPartyNavigatorBase
    {
        /// <summary>
        /// This is recomputed on every read, so a changed setting is used at the next navigation.
        /// </summary>
        public static string LicencesInvitationsLink =>
            UrlBuilder.Combine(AppSettingsManager.Settings[AppSetting.LicencesAppUrl, ""], "invitations");

        protected override string GetNavigationTarget()
        {
            return "app-web-licences";
        }
        
        public async Task NavigateToUserInvitationsAsync()
        {
            await NavigateToAsync(LicencesInvitationsLink);
        }
    }
}
