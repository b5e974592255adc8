/*
 * Archived copy of a minute's information section, made from the live section under a new id. It
 * keeps the live minute's SiteMinuteId, records the archive's id, and synchronizes through the
 * archived section service at the archive's sections URI.
 */
using BatMobile.Database;
using BatMobile.SDK.Utils;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Minute;
using System;

namespace BatMobile.Site.CompteRendu.Models.Archive
{
	[Serializable, DatabaseTable(DatabaseTableType.Standard), SiteTable]
	public class ArchivedSiteMinuteInfos : SiteMinuteInfos, IArchivedMinuteData
	{
		public ArchivedSiteMinuteInfos() { }
		public ArchivedSiteMinuteInfos(string id, string idRoot, string minuteId) : base(id, idRoot, minuteId) { }
		/// <summary>
		/// When ArchivedSiteMinute's factory calls this, archivedSiteMinuteId receives the archive
		/// record's own Id.
		/// </summary>
		public ArchivedSiteMinuteInfos(string id, SiteMinuteInfos siteMinuteInfos, string archivedSiteMinuteId) : base(id, siteMinuteInfos)
		{
			SiteMinuteId			= siteMinuteInfos.SiteMinuteId;
			ArchivedSiteMinuteId	= archivedSiteMinuteId;
		}

		public string ArchivedSiteMinuteId { get; set; }

		public override DocumentBaseService GetDocumentService() => new SiteMinuteArchivedSectionService<ArchivedSiteMinuteInfos>(this);
		public override string GetWebServiceRelativeURI() => UrlBuilder.Combine("minutes", SiteMinuteId, "archive", ArchivedSiteMinuteId, "sections");
	}
}
