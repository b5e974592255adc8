/*
 * Decides what a user may reach in the site tree. It walks from an element up through its parent
 * site groups via SitesStructureManager and asks each level's affectations whether the user is
 * assigned. IsUserAffectedAsync is the core: it returns the nearest level that assigns the user,
 * and rights, right checks and profiles are then read from that level's affectations only.
 * Site-group visibility also looks downward, so a group counts when the user is assigned anywhere
 * beneath it. Administrators short-circuit most checks, and the manager must already be
 * initialized so its tree and item list are loaded.
 */
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using BatMobile.Site;
using BatMobile.Site.Affectations;
using BatMobile.Structure.Models;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Structure.Models.Affectations
{
	public static class StructuredAffectationsExtensions
	{
		#region MFI type

		/// <summary>
		/// Access needs an enabled user. An administrator then passes without any tree lookup, and
		/// anyone else passes only when the group, an ancestor or a descendant assigns them.
		/// </summary>
		public static async Task<bool> CanAccessAsync(this SitesStructureManager sitesStructureManager, SiteGroup source)
		{
			var user = Session.CurrentUser;
			return user.IsEnabled &&
			 (user.IsAdministrator() ||
			  await sitesStructureManager.IsSiteGroupRelevantForUserAsync(source, user.UserKey));
		}

		#endregion

		#region Affectations IaffectationSource

		public static async Task<(bool isAffected, IAffectationsSource parent)> IsUserAffectedAsync(this SitesStructureManager sitesStructureManager, IAffectationsSource item, string userKey)
		{
			// The trail starts with the item itself and then climbs its parent groups, nearest
			// first, and Root is never in it. For a site S in group B inside group A, the order is
			// S, B, A, so an assignment on S is found before one on A.
			var trail = sitesStructureManager.GetBottomToTopTrail(item);
			foreach (var parent in trail)
			{
				if (await (await parent.GetAffectationsAsync()).IsUserAffectedAsync(userKey))
				{
					return (true, parent);
				}
			}

			// A null parent means no level on the trail assigns the user.
			return (false, null);
		}

		public static async Task<IEnumerable<IAffectationsSource>> GetAffectedElementsOnlyAsync(this SitesStructureManager sitesStructureManager,
			IEnumerable<IAffectationsSource> elements)
		{
			async Task<IAffectationsSource> computeAffectationResult(IAffectationsSource affectSource)
			{
				var (isAffected, parent) = await sitesStructureManager.IsUserAffectedAsync(affectSource, Session.CurrentUser.UserKey);
				return isAffected ? affectSource : null;
			}

			// Administrators get the input back untouched, without any lookups.
			if (Session.CurrentUser.IsAdministrator())
			{
				return elements;
			}

			// All checks run concurrently. Task.WhenAll keeps input order, and unaffected elements
			// come back as null and are dropped next.
			var computedElements = await Task.WhenAll(elements.Select(elt => computeAffectationResult(elt)).ToList());
			return computedElements.Where(elt => elt != null).ToList();
		}

		public static async Task<bool> IsSiteGroupRelevantForUserAsync(this SitesStructureManager sitesStructureManager, SiteGroup group, string userKey)
		{
			var (isAffected, parent) = await sitesStructureManager.IsUserAffectedAsync(group, userKey);
			if (isAffected)
			{
				return true;
			}

			// A site anywhere below the group makes it relevant when the user is assigned to that
			// site.
			var allChidren = sitesStructureManager.GetAllChildren(group.Id);
			// GetAllChildren can yield null for ids with no loaded item, and OfType skips those.
			foreach (var site in allChidren.OfType<SiteModel>().OfType<IAffectationsSource>().ToList())
			{
				if (await (await site.GetAffectationsAsync().NoSync()).IsUserAffectedAsync(userKey).NoSync())
				{
					return true;
				}
			}

			// Assignments are checked only on descendants; ancestors were covered by the
			// trail check above.
			foreach (var child in allChidren.OfType<SiteGroup>().ToList())
			{
				if (await (await child.GetAffectationsAsync().NoSync()).IsUserAffectedAsync(userKey).NoSync())
				{
					return true;
				}
			}

			return false;
		}

		#endregion

		#region Additional Rights

		public static async Task<IEnumerable<ApplicationRights>> GetRightsAsync(
			this SitesStructureManager sitesStructureManager, IAffectationsSource source, UserDto user)
		{
			if (user.IsAdministrator())
			{
				// Administrators get every value of ApplicationRights.
				return System.Enum.GetValues(typeof(ApplicationRights)).Cast<ApplicationRights>();
			}

			var rights = new List<ApplicationRights>();
			var affectationResult = await sitesStructureManager.IsUserAffectedAsync(source, user.UserKey).NoSync();
			if (affectationResult.Item1)
			{
				// Rights come only from the nearest assigning level on the trail and are not
				// merged with its ancestors'. When nothing assigns the user, the list stays empty.
				rights.AddRange(await (await affectationResult.Item2.GetAffectationsAsync().NoSync()).GetRightsAsync(user).NoSync());
			}

			return rights;
		}

		public static async Task<bool> CheckRightAsync(this SitesStructureManager sitesStructureManager, IAffectationsSource source,
			UserDto user, params ApplicationRights[] rights)
		{
			if (user.IsAdministrator())
			{
				return true;
			}

			var affectationResult = await sitesStructureManager.IsUserAffectedAsync(source, user.UserKey).NoSync();
			if (affectationResult.Item1)
			{
				// The requested rights are checked against the nearest assigning level only.
				return await (await affectationResult.Item2.GetAffectationsAsync().NoSync()).CheckRightAsync(user, rights).NoSync();
			}

			return false;
		}

		#endregion

		#region Affectation Profiles

		public static async Task<IEnumerable<SkeletonImpl.Users.ApplicationProfil>> GetAllUserProfilesAsync(
			this SitesStructureManager sitesStructureManager, IAffectationsSource source, UserDto user)
		{
			if (user.IsAdministrator())
			{
				// Administrators get null here, and so does an unassigned user below, so callers
				// must handle null rather than an empty sequence.
				return null;
			}

			var affectationResult = await sitesStructureManager.IsUserAffectedAsync(source, user.UserKey);
			if (affectationResult.isAffected)
			{
				return await (await affectationResult.parent.GetAffectationsAsync().NoSync()).GetAllUserProfilsAsync(user.UserKey).NoSync();
			}

			return null;
		}

		#endregion

		#region Status

		public static ApplicationStatus GetUserProfileStatus(this SitesStructureManager sitesStructureManager, SiteModel site)
		{
			// The result depends only on the current user's role. Administrator is tested first,
			// so a user who is both is reported as Administrator.
			if (Session.CurrentUser.IsAdministrator())
			{
				return ApplicationStatus.Administrator;
			}

			if (Session.CurrentUser.IsSubcontractor())
			{
				return ApplicationStatus.Subcontractor;
			}

			return ApplicationStatus.User;
		}

		#endregion
	}
}
