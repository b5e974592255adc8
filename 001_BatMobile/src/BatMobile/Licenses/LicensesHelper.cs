/*
 * Answers license questions for the session's organization or a given one, using locally stored
 * licence records. Each public method reloads every stored OrganizationLicencesDto, picks the one
 * whose Id matches, and then inspects its modules. When no record matches, the module queries
 * return null while both legacy checks return true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Licenses.Dto;
using BatMobile.Modules;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Licenses
{
    public static class LicensesHelper
    {
        private static async Task<OrganizationLicencesDto> GetOrganizationLicensesAsync(string customOrganizationId = null)
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(OrganizationLicencesDto));
            var licenses = await LazySerialization.GetBulkAsync<OrganizationLicencesDto>(ids).NoSync();
            // string.Equals compares ordinally and case-sensitively. If ids are duplicated, the
            // first loaded record wins.
            return licenses?.FirstOrDefault(organization =>
                string.Equals(organization.Id, customOrganizationId ?? Session.Space.Organization.Id));
        }

        public static async Task<IEnumerable<ModuleLicenseDto>> GetApplicationModuleLicensesAsync(ApplicationModule module)
        {
            var organizationLicenses = await GetOrganizationLicensesAsync().NoSync();
            return organizationLicenses?.GetApplicationModuleLicensesFromOrganization(module);
        }

        public static async Task<IEnumerable<LicenseModule>> GetValidLicenseModulesAsync(string siteId)
        {
            var organizationLicenses = await GetOrganizationLicensesAsync().NoSync();
            // IsValid is called without acceptBackOffice, so back-office licenses are always
            // excluded. Example with siteId S1: A-type CR, C-type OPR whose S1 entry ends next
            // week, and back-office A-type GED give [CR, OPR].
            return organizationLicenses?.Modules.Where(tl => tl.IsValid(siteId)).Select(ml=>ml.Module).ToList();
        }

        public static async Task<bool> IsLegacyLicensesEnabled(string customOrganizationId = null)
        {
            var organizationLicenses = await GetOrganizationLicensesAsync(customOrganizationId).NoSync();
            // Legacy counts only when the organization has no module licenses at all; any module,
            // even an expired one, turns it off.
            return organizationLicenses == null || (!organizationLicenses.Modules.Any() && organizationLicenses.IsLegacyEnabled);
        }
        
        public static async Task<bool> IsLegacyEnabledAsync(string customOrganizationId = null)
        {
            var organizationLicenses = await GetOrganizationLicensesAsync(customOrganizationId).NoSync();
            // Unlike IsLegacyLicensesEnabled, the presence of module licenses is ignored here.
            return organizationLicenses == null || organizationLicenses.IsLegacyEnabled;
        }
    }
}
