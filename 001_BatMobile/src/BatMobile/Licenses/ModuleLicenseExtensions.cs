using System.Linq;
using BatMobile.Licenses.Dto;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Licenses
{
    public static class ModuleLicenseExtensions
    {
        /// <summary>
        /// A null licence returns false. A back-office licence returns false unless
        /// acceptBackOffice is set. Types not handled below return false.
        /// </summary>
        public static bool IsValid(this ModuleLicenseDto moduleLicense, string siteId = null,
            bool acceptBackOffice = false)
        {
            if (moduleLicense == null)
                return false;
            if (moduleLicense.BackOffice && !acceptBackOffice)
                return false;

            bool valid = false;
            switch (moduleLicense.Type)
            {
                case LicenseType.A:
                    valid = true;
                    break;
                case LicenseType.DA:
                    // DA needs an end date; an end date of today is still valid.
                    valid = moduleLicense.ExpirationDate.HasValue &&
                            moduleLicense.ExpirationDate.Value >= DateTools.LocalTodayAtMidnightUtc();
                    break;
                // C is site-bound. It is valid only for a given non-blank siteId whose site entry
                // has an end date that is not past. A site entry with no end date is invalid here,
                // unlike OBVOBEX projects.
                case LicenseType.C:
                    valid = false;
                    if (!string.IsNullOrWhiteSpace(siteId))
                    {
                        var siteLicense = moduleLicense.Sites?.FirstOrDefault(projectInfo => projectInfo.SiteId == siteId);
                        if (siteLicense?.ExpirationDate != null)
                        {
                            valid = siteLicense.ExpirationDate.Value >= DateTools.LocalTodayAtMidnightUtc();
                        }
                    }
                    break;
            }

            return valid;
        }
    }
}
