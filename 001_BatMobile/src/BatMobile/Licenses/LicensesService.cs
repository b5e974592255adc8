/*
 * Fetches organization module licenses from "microservice-licenses/mylicenses" through the shared
 * licence service base.
 */
using BatMobile.Licenses.Dto;
using BatMobile.SDK.Utils;

namespace BatMobile.Licenses
{
    public class LicensesService : LicensesServiceBase<OrganizationLicencesDto>
    {
        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, MYLICENSES);
    }
}
