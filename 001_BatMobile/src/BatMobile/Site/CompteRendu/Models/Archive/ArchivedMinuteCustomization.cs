/*
 * Archived copy of a minute's customization. The copy constructor takes the live customization,
 * keeps its SiteMinuteId and records the owning archive's id. Synchronization then goes through
 * the archived customization service, at a URI nested under both ids.
 */
using BatMobile.Database;
using BatMobile.Site.CompteRendu.Models.Customization;
using BatMobile.SDK.Utils;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Minute;
using System;

namespace BatMobile.Site.CompteRendu.Models.Archive
{
	[Serializable, DatabaseTable(DatabaseTableType.Standard), SiteTable]
	public class ArchivedMinuteCustomization : MinuteCustomization, IArchivedMinuteData
	{
		public ArchivedMinuteCustomization() { }
		public ArchivedMinuteCustomization(string id, string idRoot, string minuteId) : base(id, idRoot, minuteId) { }
		/// <summary>
		/// SiteMinuteId is set from the source, so the URI below names the live minute while
		/// ArchivedSiteMinuteId names the archive.
		/// </summary>
		public ArchivedMinuteCustomization(string id, MinuteCustomization minuteCustomization, string archivedSiteMinuteId) : base(id, minuteCustomization) 
		{ 
			SiteMinuteId		= minuteCustomization.SiteMinuteId;
			ArchivedSiteMinuteId = archivedSiteMinuteId;
		}
		public string ArchivedSiteMinuteId { get; set; }

		public override DocumentBaseService GetDocumentService() => new SiteMinuteArchivedCustomizationService(this);
		public override string GetWebServiceRelativeURI() => UrlBuilder.Combine("minutes", SiteMinuteId, "archive", ArchivedSiteMinuteId, "customization");
	}
}
