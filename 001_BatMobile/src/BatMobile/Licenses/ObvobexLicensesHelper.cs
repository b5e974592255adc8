/*
 * Lists the site ids holding a current OBVOBEX licence for an organization, defaulting to the
 * session's organization. It reloads every stored OrganizationObvobexLicencesDto and takes the
 * first whose Id equals the requested one, comparing ordinally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Licenses.Dto;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Licenses
{
    public static class ObvobexLicensesHelper
    {
        private static async Task<OrganizationObvobexLicencesDto> GetOrganizationObvobexLicensesAsync(string customOrganizationId = null)
        {
            var ids = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(OrganizationObvobexLicencesDto));
            var licenses = await LazySerialization.GetBulkAsync<OrganizationObvobexLicencesDto>(ids).NoSync();
            return licenses?.FirstOrDefault(organization =>
                string.Equals(organization.Id, customOrganizationId ?? Session.Space.Organization.Id));
        }

        public static async Task<IEnumerable<string>> GetSiteIdsWithObvobexLicenceAsync(string customOrganizationId = null)
        {
            var organizationLicences = await GetOrganizationObvobexLicensesAsync(customOrganizationId).NoSync();

            // A project with no end date counts as licensed, unlike a C-type site entry. Example:
            // P1 ended yesterday, P2 ends next week and P3 has no end, giving [P2, P3]. With no
            // matching organization, an empty list is returned, not null.
            return organizationLicences?.Projects
                       .Where(p => !p.ExpirationDate.HasValue || p.ExpirationDate.Value >= DateTools.LocalTodayAtMidnightUtc())
                       .Select(p => p.ChantierId)
                       .ToList() ??
                   new List<string>();
        }
    }
}
