/*
 * Decides whether the current user may open a site, and warns them when they cannot.
 * GetSiteOpeningInfosAsync reads the user's status for the site and allows opening at once when
 * legacy licenses are enabled or the user is not a subcontractor. Otherwise at least one valid
 * license module for the site must be ST, OPR, GDC or OBVOBEX. CheckSiteOpeningInfosAsync wraps
 * that result and shows a message on refusal, and the returned value carries the status so callers
 * can tell why.
 */
using BatMobile.Licenses;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using BatMobile.Structure.Models;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site
{
    public static class SiteHelper
    {
        public static async Task<SiteOpeningInfos> CheckSiteOpeningInfosAsync(SiteModel site)
        {
            SiteOpeningInfos siteOpeningInfos = await GetSiteOpeningInfosAsync(site);
            if (!siteOpeningInfos.CanBeOpened)
            {
                // Subcontractors get different error wording; the dialog only informs, and the
                // same result is returned after it.
                await Messager.MessageAsync(Wording.Business.siteUnavailable, siteOpeningInfos.UserStatus == ApplicationStatus.Subcontractor ? Wording.Business.licenseErrotSiteST : Wording.Business.licenseErrorSite, Wording.Skeleton.ok);
            }

            return siteOpeningInfos;
        }

        public static async Task<SiteOpeningInfos> GetSiteOpeningInfosAsync(SiteModel site)
        {
            ApplicationStatus userSiteStatus = SitesStructureManager.LocalInstance.GetUserProfileStatus(site);
            bool isLegacyLicensesEnabled = await LicensesHelper.IsLegacyLicensesEnabled().NoSync();
            if (isLegacyLicensesEnabled)
            {
                return new SiteOpeningInfos(true, userSiteStatus);
            }
            // Only subcontractors reach the per-site license lookup below.
            if (userSiteStatus != ApplicationStatus.Subcontractor)
            {
                return new SiteOpeningInfos(true, userSiteStatus);
            }

            IEnumerable<LicenseModule> validModules = await LicensesHelper.GetValidLicenseModulesAsync(site.Id);

            // For example, valid modules {OPR} give true, while an empty module list gives false.
            return new SiteOpeningInfos(validModules.Intersect(new List<LicenseModule>() { LicenseModule.ST, LicenseModule.OPR , LicenseModule.GDC, LicenseModule.OBVOBEX}).Any(), userSiteStatus);
        }
    }

    public struct SiteOpeningInfos
    {
        public bool CanBeOpened { get; set; }

        public ApplicationStatus UserStatus { get; set; }

        public SiteOpeningInfos(bool canBeOpened, ApplicationStatus userStatus)
        {
            CanBeOpened = canBeOpened;
            UserStatus = userStatus;
        }
    }
}
