/*
 * Filters an organization's module licenses either to the modules this application supports or to
 * the license module behind one application module.
 */
using System.Collections.Generic;
using System.Linq;
using BatMobile.Licenses.Dto;
using BatMobile.Modules;

namespace BatMobile.Licenses
{
    public static class OrganizationLicensesExtensions
    {
        public static List<ModuleLicenseDto> GetRelevantOrganizationLicenses(
            this OrganizationLicencesDto organizationLicensesDto)
        {
            IEnumerable<LicenseModule> relevantModules = LicenseModuleExtensions.GetApplicationAvailableModules();

            // The result is null only when Modules is null, as on an object not yet loaded.
            return organizationLicensesDto.Modules?.Where(moduleLicense => relevantModules.Contains(moduleLicense.Module)).ToList();
        }

        public static IEnumerable<ModuleLicenseDto> GetApplicationModuleLicensesFromOrganization(
            this OrganizationLicencesDto organizationLicense, ApplicationModule module)
        {
            // GetCorrespondingLicenseModule runs once per element, so an unmapped module throws
            // only when at least one license exists.
            return organizationLicense.Modules?.Where(moduleLicense => moduleLicense.Module == module.GetCorrespondingLicenseModule()).ToList();
        }
    }
}
