/*
 * Builds web app and online support addresses by appending fixed paths to configured base URLs,
 * which are read afresh on each access with an empty default.
 */
namespace BatMobile.Resources
{
    public static class EnvironmentStrings
    {
        public static string WebApp => AppSettingsManager.Settings[AppSetting.WebAppUrl, ""];
        public static string ModulesAdministrationLink => WebApp + "data-repository/modules";
        /// <summary>
        /// {0} is left for the caller to fill with string formatting.
        /// </summary>
        public static string SiteAdministrationLink => WebApp + "site/{0}/site-administration";

        public static string OnlineSupportHome => AppSettingsManager.Settings[AppSetting.OnlineSupportUrl, ""] + "home";
        public static string OnlineSupportLicensesKnowledge => AppSettingsManager.Settings[AppSetting.OnlineSupportUrl, ""] + "kb/belnerel/gestion-des-licences";
        public static string OnlineSupportWebinars => AppSettingsManager.Settings[AppSetting.OnlineSupportUrl, ""] + "kb/" + Wording.Business.urlOnlineSupportWebinarsSuffix;
    }
}
