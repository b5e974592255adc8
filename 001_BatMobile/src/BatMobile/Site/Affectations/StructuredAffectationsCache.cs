/*
 * Memoizes, per affectations source and per user, the rights that SitesStructureManager computes,
 * so repeated checks for the same pair skip the manager. A hit answers from the cached set. A miss
 * fetches the user's rights, stores them under source id and user key, then lets the manager
 * perform the check itself. A parallel map of access flags per item and user is kept alongside,
 * and Dispose empties both.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Utils;
using BatMobile.Structure.Models;
using BatMobile.Structure.Models.Affectations;

namespace BatMobile.Site.Affectations
{
	public class StructuredAffectationsCache : IDisposable
	{
		#region Fields

		/// <summary>
		/// Outer key is the item id, inner key the user id; the value is the last access flag
		/// stored.
		/// </summary>
		protected ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> _canAccessCache = new ConcurrentDictionary<string, ConcurrentDictionary<string, bool>>();
		protected ConcurrentDictionary<string, ConcurrentDictionary<string, HashSet<ApplicationRights>>> _applicationRightsCache = new ConcurrentDictionary<string, ConcurrentDictionary<string, HashSet<ApplicationRights>>>();
		protected bool _disposed = false;

		#endregion

		#region Members

		#region CanAccessCache

		protected void AddCanAccessToCache(string itemId, string userId, bool canAccess)
		{
			if (_canAccessCache.TryGetValue(itemId, out ConcurrentDictionary<string, bool> itemCache))
				itemCache[userId] = canAccess;
			else
				_canAccessCache[itemId] = new ConcurrentDictionary<string, bool>() { [userId] = canAccess };
		}

		#endregion

		#region RightsCache

		protected void AddRightsToCache(string chantierId, string userId, IEnumerable<ApplicationRights> rights)
		{
			if (_applicationRightsCache.TryGetValue(chantierId, out ConcurrentDictionary<string, HashSet<ApplicationRights>> rightsCache))
				foreach (ApplicationRights right in rights)
					rightsCache.AddToSet(userId, right);
			else
				_applicationRightsCache[chantierId] = new ConcurrentDictionary<string, HashSet<ApplicationRights>>() { [userId] = new HashSet<ApplicationRights>(rights) };
		}

		#endregion

		public async Task<bool> CheckRightAsync(SitesStructureManager sitesStructureManager, IAffectationsSource source, UserDto user, params ApplicationRights[] rights)
		{
			//Check cache
			if (_applicationRightsCache.TryGetValue(source.Id, out ConcurrentDictionary<string, HashSet<ApplicationRights>> applicationRightsCache) &&
				applicationRightsCache.TryGetValue(user.UserKey, out HashSet<ApplicationRights> applicationRights))
				return rights.All(r => applicationRights.Contains(r));

			IEnumerable<ApplicationRights> userRights = await sitesStructureManager.GetRightsAsync(source, user);
			AddRightsToCache(source.Id, user.UserKey, userRights);

			return await sitesStructureManager.CheckRightAsync(source, user, rights);
		}

		#region IDisposable

		protected virtual void Dispose(bool disposing)
		{
			// Later calls return here, so only the first call clears the caches.
			if (_disposed)
				return;

			// When called with false, the caches are left as they are but the object is still
			// marked disposed.
			if (disposing)
			{
				_canAccessCache.Clear();
				_applicationRightsCache.Clear();
			}

			_disposed = true;
		}

		public void Dispose()
		{
			Dispose(true); // true: safe to free managed resources
			GC.SuppressFinalize(this);
		}

		#endregion

		#endregion
	}
}
