/*
 * Builds an archived snapshot of a site minute. The private constructor gives the archive fresh
 * ids for each section, and the async factory copies the live minute's six related documents under
 * those ids, links each to the archive's Id and saves them. The archive keeps the live minute's id
 * in ArchivedSiteMinuteId, and its URI and its sections' URIs are nested under that id.
 */
using BatMobile.Database;
using BatMobile.Site.CompteRendu.Models.Customization;
using BatMobile.Utils;
using BatMobile.Synchronization.Services;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Utils;

namespace BatMobile.Site.CompteRendu.Models.Archive
{
	[Serializable, DatabaseTable(DatabaseTableType.Standard), SiteTable]
	public class ArchivedSiteMinute : SiteMinute, IArchivedMinuteData
	{
		/// <summary>
		/// Holds the live minute's Id, not this archive's own Id, and is stored and serialized
		/// under the name SiteMinuteId.
		/// </summary>
		[JsonProperty("SiteMinuteId")]
		[Column("SiteMinuteId")]
		public string ArchivedSiteMinuteId { get; set; }

		public int ReportNumber { get; set; }
		public DateTime ArchiveDate { get; set; }

		/// <summary>
		/// Assigns new section ids, which the factory then passes to each section copy, so this
		/// constructor must run before those copies are built.
		/// </summary>
		private ArchivedSiteMinute(string id, SiteMinute siteMinute) : base(id, siteMinute) 
		{
			SiteMinuteInfosId	= IdFactory.CreateId(typeof(ArchivedSiteMinuteInfos));
			GeneralNotesId		= IdFactory.CreateId(typeof(ArchivedGeneralNotes));
			RolesNotesId		= IdFactory.CreateId(typeof(ArchivedRolesNotes));
			LotsNotesId			= IdFactory.CreateId(typeof(ArchivedLotsNotes));
			AttachmentsNotesId	= IdFactory.CreateId(typeof(ArchivedAttachmentsNotes));
			ArchivedSiteMinuteId = siteMinute.Id;
			ArchiveDate			= DateTools.LocalTodayAtMidnightUtc();
		}

		public ArchivedSiteMinute() { }

		public static async Task<ArchivedSiteMinute> CreateNewArchivedSiteMinuteFromAsync(SiteMinute siteMinute)
		{
			var archivedSiteMinute = new ArchivedSiteMinute(IdFactory.CreateId(typeof(ArchivedSiteMinute)), siteMinute)
			{
				ReportNumber = (await siteMinute.GetSiteMinuteInfosAsync().NoSync()).ReportNumber,
			};
			var relatedDocuments = new List<DocumentBase>
			(
				new DocumentBase[]
				{
					new ArchivedSiteMinuteInfos(archivedSiteMinute.SiteMinuteInfosId, await siteMinute.GetSiteMinuteInfosAsync().NoSync(), archivedSiteMinute.Id),
					new ArchivedGeneralNotes(archivedSiteMinute.GeneralNotesId, await siteMinute.GetGeneralNotesAsync().NoSync(), archivedSiteMinute.Id),
					new ArchivedRolesNotes(archivedSiteMinute.RolesNotesId, await siteMinute.GetRolesNotesAsync().NoSync(), archivedSiteMinute.Id),
					new ArchivedLotsNotes(archivedSiteMinute.LotsNotesId, await siteMinute.GetLotsNotesAsync().NoSync(), archivedSiteMinute.Id),
					new ArchivedAttachmentsNotes(archivedSiteMinute.AttachmentsNotesId, await siteMinute.GetAttachmentsNotesAsync().NoSync(), archivedSiteMinute.Id),
					new ArchivedMinuteCustomization(archivedSiteMinute.GetMinuteCustomizationId(), await siteMinute.GetMinuteCustomizationAsync().NoSync(), archivedSiteMinute.Id),
				});
			// Only the six section documents are saved here; the returned archive itself is not
			// saved by this method.
			await relatedDocuments.ForEachAsync(async doc => await doc.Save());
			return archivedSiteMinute;
		}
		/// <summary>
		/// Derives the customization id from this archive's Id. For example, Id a1 gives
		/// ArchivedMinuteCustomizationa1, so the factory needs Id to be set before it builds the
		/// customization copy.
		/// </summary>
		public override string GetMinuteCustomizationId() => $"ArchivedMinuteCustomization{Id}";
		public override string GetWebServiceRelativeURI() => UrlBuilder.Combine("minutes", ArchivedSiteMinuteId, "archive");
	}
}
