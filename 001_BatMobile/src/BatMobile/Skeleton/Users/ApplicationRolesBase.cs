/*
 * Holds the two predefined roles, ADMIN as a manager and READER as not, and maps stored role
 * strings back to those shared instances. Each read of Traduction calls the lambda again, so the
 * label comes from the current wording resources.
 */
using System.Collections.Generic;

namespace BatMobile.Skeleton.Users
{
    public class ApplicationRolesBase
    {
		private static readonly string Admin = "ADMIN";

		public static readonly ApplicationRole ADMIN = new ApplicationRole(Admin, true, () => Wording.Skeleton.administrateur);

        private static readonly string Reader = "READER";

        public static readonly ApplicationRole READER = new ApplicationRole(Reader, false, () => Wording.Business.reader);

        public static IEnumerable<ApplicationRole> GetRoles()
        {
            return new List<ApplicationRole> { ADMIN, READER };
        }

        /// <summary>
        /// Matching is ordinal and case-sensitive, so null, "admin" or any unknown string yields
        /// READER.
        /// </summary>
        public static ApplicationRole GetRoleFromString(string role)
        {
            if (Admin.Equals(role))
            {
                return ADMIN;
            }
            if (Reader.Equals(role))
            {
                return READER;
            }
            return READER;
        }
    }
}
