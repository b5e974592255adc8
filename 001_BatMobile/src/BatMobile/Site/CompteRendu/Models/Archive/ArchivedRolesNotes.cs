/*
 * Archived copy of a minute's roles notes section, built from the live section under a new id and
 * linked to both the live minute and its archive. It synchronizes through the generic archived
 * section service at the archive's sections URI.
 */
using BatMobile.Database;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.SDK.Utils;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Minute;
using System;

namespace BatMobile.Site.CompteRendu.Models.Archive
{
	[Serializable, DatabaseTable(DatabaseTableType.Standard), SiteTable]
	public class ArchivedRolesNotes : RolesNotes, IArchivedMinuteData
	{
		public ArchivedRolesNotes() { }
		public ArchivedRolesNotes(string id, string idRoot, string minuteId) : base(id, idRoot, minuteId) { }
		public ArchivedRolesNotes(string id, RolesNotes rolesNotes, string archivedSiteMinuteId) : base(id, rolesNotes) 
		{
			SiteMinuteId			= rolesNotes.SiteMinuteId;
			ArchivedSiteMinuteId	= archivedSiteMinuteId;
		}
		public string ArchivedSiteMinuteId { get; set; }

		public override DocumentBaseService GetDocumentService() => new SiteMinuteArchivedSectionService<ArchivedRolesNotes>(this);
		/// <summary>
		/// With SiteMinuteId m1 and ArchivedSiteMinuteId a1, the segments are, in order, minutes,
		/// m1, archive, a1, sections.
		/// </summary>
		public override string GetWebServiceRelativeURI() => UrlBuilder.Combine("minutes", SiteMinuteId, "archive", ArchivedSiteMinuteId, "sections");
	}
}
