/*
 * Fetches OBVOBEX project licences per organization from their own endpoint, with the base
 * service's authentication, saving and return behavior.
 */
using BatMobile.Licenses.Dto;
using BatMobile.SDK.Utils;

namespace BatMobile.Licenses
{
    public class ObvobexLicensesService : LicensesServiceBase<OrganizationObvobexLicencesDto>
    {
        /// <summary>
        /// This resolves to "microservice-licenses/obvobex/mylicenses".
        /// </summary>
        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, "obvobex", MYLICENSES);
    }
}
