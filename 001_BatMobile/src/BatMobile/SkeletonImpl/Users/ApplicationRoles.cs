/*
 * Adds project-manager and subcontractor roles to the base role set. GetAllRoles returns the base
 * roles followed by these two, and GetRoleFromString hands the string to the base parser first.
 */
using System.Collections.Generic;
using BatMobile.Skeleton.Users;

namespace BatMobile.SkeletonImpl.Users
{
    public class ApplicationRoles
    {
        private static readonly string ProjectManager = "PROJECTMANAGER";
        /// <summary>
        /// The lambda delays reading the label until it is requested.
        /// </summary>
        public static readonly ApplicationRole PROJECTMANAGER = new(ProjectManager, true, () => Wording.Business.projectManager);

        public static readonly string Subcontractor = "SUBCONTRACTOR";
        public static readonly ApplicationRole SUBCONTRACTOR = new(Subcontractor, true, () => Wording.Business.subcontractor);

        /// <summary>
        /// ClientFinal has no ApplicationRole and is not returned by either method here.
        /// </summary>
        public static readonly string ClientFinal = "CLIENTFINAL";

        public static IEnumerable<ApplicationRole> GetAllRoles()
        {
            var roles = new List<ApplicationRole>();
            roles.AddRange(ApplicationRolesBase.GetRoles());
            roles.Add(PROJECTMANAGER);
            roles.Add(SUBCONTRACTOR);
            return roles;
        }

        public static ApplicationRole GetRoleFromString(string role)
        {
            var appRole = ApplicationRolesBase.GetRoleFromString(role);
            // The base result is replaced only when it is READER and the string matches one of the
            // two codes exactly, ordinal and case-sensitive, so "projectmanager" stays READER.
            if (appRole.Equals(ApplicationRolesBase.READER))
            {
                if (ProjectManager.Equals(role))
                    return PROJECTMANAGER;
                if (Subcontractor.Equals(role))
                    return SUBCONTRACTOR;
            }

            return appRole;
        }
    }
}
