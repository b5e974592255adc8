/*
 * Answers access questions for a user against an affectations object, either directly by user key
 * or through the groups listed in it. Membership checks load the listed groups and keep those that
 * report the user. Profiles come from each such group's mapped profile id plus any direct entry,
 * and rights are the union of those profiles' rights. Administrators skip all lookups and get
 * every right.
 */
using BatMobile.Database.Accessors;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Utils;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Referentiel;
using BatMobile.Skeleton.Save;
using BatMobile.SkeletonImpl.Users;

namespace BatMobile.Site.Affectations
{
	public static class AffectationsExtensions
	{
		public static async Task<bool> IsUserAffectedAsync(this AffectationBase affectations, string userKey)
		{
			// A direct entry settles the answer, so groups are loaded only when the user key is
			// absent.
			bool isUserAffected = affectations.GetAffectationsDictionnary().ContainsKey(userKey);
			if (!isUserAffected)
			{
				IEnumerable<UserGroup> userGroups = await UserGroupsAccessor.GetUserGroupsAsync(affectations.GetGroupAffectationsDictionnary().Keys).NoSync();
				//Chargée ici pour être libérée de suite
				isUserAffected = userGroups.Any(g => g?.HasUser(userKey) ?? false);
			}
			return isUserAffected;
		}

		public static async Task<IEnumerable<ApplicationProfil>> GetAllUserProfilsAsync(this AffectationBase affectations, string userKey)
		{
			List<ApplicationProfil> profils = new List<ApplicationProfil>();

			//Groups
			IEnumerable<UserGroup> userGroups = await LazySerialization.GetBulkAsync<UserGroup>(affectations.GetGroupAffectationsDictionnary().Keys).NoSync();
			List<UserGroup> theOneUserBelongs = userGroups.Where(g => g?.HasUser(userKey) ?? false).ToList();

			//Profils

			//Add profils through groups
			await Task.Run(async () =>
						{
							// Each matched group's Id must be a key of the group map, otherwise
							// the indexer throws KeyNotFoundException.
							await theOneUserBelongs.ForEachAsync(async userGroup => { profils.Add(await ReferentielHelper.Instance.Profils.GetProfilAsync(affectations.GetGroupAffectationsDictionnary()[userGroup.Id])); });
						});

			//Add profils for single user
			if (affectations.GetAffectationsDictionnary().TryGetValue(userKey, out string profilId))
				profils.Add(await ReferentielHelper.Instance.Profils.GetProfilAsync(profilId));

			return profils;
		}

		public static async Task<IEnumerable<ApplicationRights>> GetRightsAsync(this AffectationBase affectations, UserDto user)
		{
			if (user.IsAdministrator())
				return typeof(ApplicationRights).GetEnumValues().Cast<ApplicationRights>();

			var profil = await affectations.GetAllUserProfilsAsync(user.UserKey);
			// Rights are concatenated across profiles without removing duplicates.
			return profil.SelectMany(p => p.Rights).ToList();
		}

		public static async Task<bool> CheckRightAsync(this AffectationBase affectations, UserDto user, params ApplicationRights[] rights)
		{
			//If administrator no need to check, he has all the rights
			if (user.IsAdministrator())
				return true;

			//Get all rights
			IEnumerable<ApplicationRights> userRights = await affectations.GetRightsAsync(user);
			// Intersect yields distinct rights: holding A, B and C and asking for A and B gives 2
			// == 2, true; an empty request gives 0 == 0, true; a repeated right such as A, A gives
			// 1 == 2, false.
			return userRights.Intersect(rights).Count() == rights.Count();
		}
	}
}
