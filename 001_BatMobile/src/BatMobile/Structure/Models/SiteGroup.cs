/*
 * A persisted site group is a node of the site tree that can carry its own user assignments.
 * GetAffectationsAsync obtains its AffectationSiteGroup through LazySerialization, keyed by the
 * group's Id and by AffectationBase.Prefix plus that Id, creating one when none exists.
 */
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Site.Affectations;
using BatMobile.Utils;
using System;
using System.Threading.Tasks;

namespace BatMobile.Structure.Models
{
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard)]
	public class SiteGroup : SingleIllustratedDocumentBase, IAffectationsSource, ISavable
	{
		public static readonly string Prefix = "SiteGroup";

		#region Properties

		public string Name { get; set; }

		/// <summary>
		/// Disabled groups are left out of SitesStructureManager's item list.
		/// </summary>
		public bool IsDisabled { get; set; }

		public DateTime DateDeleted { get; set; }

		#endregion

		#region Constructor

		public SiteGroup() : base() { }

		public SiteGroup(string id) : base(id) { }

		#endregion

		public async Task<AffectationBase> GetAffectationsAsync()
		{
			return await LazySerialization.GetOrCreateAsync<AffectationSiteGroup>(Id, AffectationBase.Prefix + Id).NoSync();
		}
	}
}
