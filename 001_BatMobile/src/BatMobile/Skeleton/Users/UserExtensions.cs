/*
 * Extension helpers on users: mapping legacy roles to current statuses, reading a user's status
 * and company for a space, and building display names. Several helpers use the current session's
 * space, so they need an active session.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site;
using BatMobile.Site.Assignation;
using BatMobile.Utils;

namespace BatMobile.Skeleton.Users
{
    public static class UserExtensions
    {
        public static ApplicationStatus ObsoleteRoleToStatus(this ObsoleteApplicationRoles role)
        {
            // Admins map to Administrator, both manager roles to Manager, and subcontractors to
            // Subcontractor. Editors, customers, readers and any unlisted value all become User.
            switch (role)
            {
                case ObsoleteApplicationRoles.ADMIN:
                    return ApplicationStatus.Administrator;

                case ObsoleteApplicationRoles.EDITOR:
                    return ApplicationStatus.User;

                case ObsoleteApplicationRoles.PROJECT_MANAGER:
                    return ApplicationStatus.Manager;

                case ObsoleteApplicationRoles.PROGRAM_MANAGER:
                    return ApplicationStatus.Manager;

                case ObsoleteApplicationRoles.SUBCONTRACTOR:
                    return ApplicationStatus.Subcontractor;

                case ObsoleteApplicationRoles.CUSTOMER:
                    return ApplicationStatus.User;

                case ObsoleteApplicationRoles.READER:
                    return ApplicationStatus.User;

                default:
                    return ApplicationStatus.User;
            }
        }

        public static bool IsClientFinal(this UserDto user) => user.UserKind == UserKind.INDIVIDUAL;

        public static ApplicationStatus GetUserType(this UserDto user, string spaceSourceId)
        {
            // A space with no entry gives the enum's default value rather than failing.
            return user.TypeBySpace.TryGetValue(spaceSourceId, out ApplicationStatus role) ? role : default(ApplicationStatus);
        }

        public static string GetUserEntrepriseId(this UserDto user)
        {
            // Returns null when the user has no company recorded for the current session's space.
            return user.EntrepriseBySpace.TryGetValue(ApplicationServices.Session.Space.SourceId, out string id) ? id : null;
        }

        public static bool IsSubcontractor(this UserDto user) => user.GetUserType(ApplicationServices.Session.Space.SourceId) == ApplicationStatus.Subcontractor;

        public static bool IsAdministrator(this UserDto user) => user.GetUserType(ApplicationServices.Session.Space.SourceId) == ApplicationStatus.Administrator;

        public static bool IsManager(this UserDto user) => user.GetUserType(ApplicationServices.Session.Space.SourceId) == ApplicationStatus.Manager;

        public static async Task<bool> IsSupervisor(this UserDto user, SiteModel site)
        {
            // True for administrators. Otherwise it is true only when the user is NOT assigned to
            // the site, because the assignment check is negated.
            return user.IsAdministrator() || !(await site.GetAdvancedAssignationsAsync().NoSync()).IsUserAssigned(user.UserKey);
        }

        /// <summary>
        /// Null parts become empty, so a missing first name leaves a leading space.
        /// </summary>
        public static string GetUserFullName(this UserDto user) => user.FirstName + " " + user.LastName;

        public static string GetUserInitials(this UserDto user)
        {
            // "?" is returned only when both names are blank.
            if (string.IsNullOrWhiteSpace(user.FirstName) && string.IsNullOrWhiteSpace(user.LastName))
                return "?";

            // Takes the first character of each name, and a null name adds nothing. For example,
            // "jean" and "dupont" give "JD", and "jean" with a null last name gives "J".
            return string.Format("{0}{1}", user.FirstName?.FirstOrDefault(), user.LastName?.FirstOrDefault()).ToUpper();
        }
    }
}
