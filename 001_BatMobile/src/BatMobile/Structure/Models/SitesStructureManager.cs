/*
 * Holds an in-memory view of the site tree by combining the stored parent-to-children map with the
 * loaded sites and enabled site groups. InitializeAsync must run first, since it assigns both the
 * map and the item list that every query reads; LocalInstance shares one manager process-wide.
 * Downward queries resolve child ids through the map, and items with no known parent are shown
 * under Root. Upward queries scan the map for the key that lists an id, and the affectation
 * extensions build their bottom-to-top trails from them.
 */
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Utils;
using BatMobile.Site;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton.Users;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Database.Accessors;

namespace BatMobile.Structure.Models
{
	public class SitesStructureManager
	{
		private const string RootId = "Root";

		#region Properties

		/// <summary>
		/// Sites plus enabled site groups from the last InitializeAsync. Ids not found here are
		/// treated as missing items.
		/// </summary>
		protected IEnumerable<ISavable> _allItems;
		protected SitesStructure _sitesStructure;

		#endregion

		#region Constructor

		public SitesStructureManager()
		{
			_allItems = new List<ISavable>();
		}

		#endregion

		#region Compute

		private async Task<IEnumerable<ISavable>> GetAllItemsAsync(bool availableItemsOnly = true)
		{
			IEnumerable<SiteModel> sites;
			if (availableItemsOnly)
				sites = await SitesAccessor.GetProjectListAvailableAsync().NoSync();
			else
				sites = await SitesAccessor.GetSitesAsync().NoSync();

			var siteGroups = (await SiteGroupsAccessor.GetSiteGroupsAsync().NoSync()).Where(sg => !sg.IsDisabled).ToList();

			return sites.Concat<ISavable>(siteGroups).ToList();
		}

		private IEnumerable<string> GetOrphanIds()
		{
			// Works on a copy so that removing keys leaves the stored map intact.
			var structureCopy = _sitesStructure.Structure.ToDictionary(kvp => kvp.Key, kvp => new List<string>(kvp.Value));
			var allIds = _allItems.Select(item => item.Id).ToList();
			// Keys that are neither a loaded item nor Root, such as a disabled group, are dropped,
			// so their children lose their parent.
			var allChildrenIds = structureCopy.Keys.Except(allIds.Concat(EnumerableTools.AsEnumerable(RootId))).ToList();
			allChildrenIds.ForEach(mfi => structureCopy.Remove(mfi));

			var allExistingChildrenIds = structureCopy.Values.SelectMany(list => list).ToList();

			// Example: with the map Root→[A], A→[S1], X→[S2] and X disabled, X is dropped and the
			// listed children are A and S1, so S2 is returned as an orphan.
			return allIds.Except(allExistingChildrenIds).ToList();
		}

		private bool TryGet(string id, out ISavable child)
		{
			child = _allItems.FirstOrDefault(d => string.Equals(id, d.Id));
			return child != null;
		}

		private bool CheckSiteGroupExistsOrRoot(string siteGroupId)
		{
			// Accepts the id of any loaded item, site or group, not only groups, and rejects blank
			// ids.
			return !string.IsNullOrWhiteSpace(siteGroupId) && (siteGroupId.Equals(RootId) || _allItems.Any(item => siteGroupId.Equals(item.Id)));
		}

		#endregion

		#region MFI type

		public static SiteGroup GetRootSiteGroup()
		{
			return new SiteGroup(RootId);
		}

		public static bool IsSiteGroupRoot(SiteGroup siteGroup)
		{
			return siteGroup.Id == RootId;
		}

		#endregion

		#region Req.

		public bool TryGetParent(string id, out ISavable parent)
		{
			parent = null;

			// Returns at the first key that lists the id and whose parent is Root or a loaded
			// item; keys for unknown parents are skipped and the scan goes on. For a child of Root
			// it returns true with a null parent.
			foreach (var parentId in _sitesStructure.Structure.Keys)
			{
				foreach (var childId in _sitesStructure.Structure[parentId])
				{
					if (id == childId)
					{
						if (TryGet(parentId, out var p))
						{
							parent = p;
						}
						if (parentId == RootId || parent != null)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		#endregion

		#region Request

		public async Task InitializeAsync(bool availableItemsOnly = true)
		{
			_sitesStructure = await SiteGroupsAccessor.GetOrCreateSitesStructureAsync();
			_allItems = await GetAllItemsAsync(availableItemsOnly).NoSync();
		}

		#endregion

		#region Local API

		public IEnumerable<ISavable> GetChildren(string parentId)
		{
			// Entries are null for ids without a loaded item.
			return GetChildrenIds(parentId).Select(id => TryGet(id, out var child) ? child : null).ToList();
		}

		public IEnumerable<string> GetChildrenIds(string parentId)
		{
			var sitesStructureCopy = new List<string>();
			// Unknown or blank parent ids give an empty list.
			if (CheckSiteGroupExistsOrRoot(parentId))
			{
				if (_sitesStructure.Structure.TryGetValue(parentId, out var children))
				{
					sitesStructureCopy.AddRange(children);
				}

				if (parentId.Equals(RootId))
				{
					// Orphans are appended after Root's stored children.
					sitesStructureCopy.AddRange(GetOrphanIds());
				}
			}

			return sitesStructureCopy;
		}

		public IEnumerable<string> GetAllChildrenIds(string parentId)
		{
			var childrenIds = new List<string>();
			var sitesStructureCopy = GetChildrenIds(parentId);
			// Depth-first pre-order: with A→[B, S1] and B→[S2], A yields B, S2, S1.
			foreach (var childId in sitesStructureCopy)
			{
				childrenIds.Add(childId);
				childrenIds.AddRange(GetAllChildrenIds(childId));
			}
			return childrenIds;
		}

		public IEnumerable<IAffectationsSource> GetBottomToTopTrail(IAffectationsSource item)
		{
			return item.AsEnumerable().Concat(GetParents(item.Id));
		}

		public IEnumerable<SiteGroup> GetParents(string id)
		{
			string initId = id;
			var parents = new List<SiteGroup>();
			// Stops at Root (null parent), at a parent that is not a group, at an item with no
			// listed parent, or when the climb comes back to the starting id. For example, S in B
			// in A under Root gives B, A.
			while (TryGetParent(id, out ISavable parent) && parent is SiteGroup siteGroup && !string.Equals(parent.Id, initId))
			{
				parents.Add(siteGroup);
				id = parent.Id;
			}

			return parents;
		}

		public IEnumerable<ISavable> GetAllChildren(string parentId)
		{
			// Applies the same null rule as GetChildren, over the full pre-order descendant list.
			return GetAllChildrenIds(parentId).Select(id => TryGet(id, out var child) ? child : null).ToList();
		}

		#endregion

		#region Requests

		public IEnumerable<SiteModel> GetAllAvailableSites()
		{
			return _allItems.OfType<SiteModel>().ToList();
		}

		#endregion

		#region Singleton

		private static readonly object _instanceLock = new object();
		private static volatile SitesStructureManager _instance = null;
		public static SitesStructureManager LocalInstance
		{
			get
			{
				// Double-checked locking on a volatile field creates a single instance. It stays
				// uninitialized until InitializeAsync is awaited.
				if (_instance == null)
				{
					lock (_instanceLock)
					{
						if (_instance == null)
						{
							_instance = new SitesStructureManager();
						}
					}
				}

				return _instance;
			}
		}

		#endregion
	}
}
