/*
 * Affectation bound to a site group. The JSON constructor stores the group id and replaces the id
 * given to base with the inherited Prefix followed by that group id.
 */
using BatMobile.Database;
using BatMobile.Site.Affectations;
using Newtonsoft.Json;
using System;

namespace BatMobile.Structure.Models.Affectations
{
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard)]
	public class AffectationSiteGroup : AffectationBase
	{
		public string SiteGroupId { get; set; }

		public AffectationSiteGroup() : base() { }

		[JsonConstructor]
		public AffectationSiteGroup(string siteGroupId, string id) : base(id)
		{
			SiteGroupId = siteGroupId;
			Id = Prefix + siteGroupId;
		}
	}
}
