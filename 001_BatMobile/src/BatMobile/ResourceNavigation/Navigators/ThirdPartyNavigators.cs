/*
 * Holds one shared instance of each navigator, created by the static constructor on first access;
 * the setters allow replacing them.
 */
using BatMobile.Licenses;

namespace BatMobile.ResourceNavigation.Navigators
{
    public static class ThirdPartyNavigators
    {
        public static LicencesNavigator LicencesNavigator { get; set; }

        public static BelneRelWebNavigator BelneRelWebNavigator { get; set; }

        static ThirdPartyNavigators()
        {
            LicencesNavigator = new LicencesNavigator();
            BelneRelWebNavigator = new BelneRelWebNavigator();
        }
    }
}
