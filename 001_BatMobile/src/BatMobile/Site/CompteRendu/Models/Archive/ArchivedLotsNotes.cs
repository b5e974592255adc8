/*
 * Archived form of the lots-notes section. It keeps the sub-section handling of LotsNotes,
 * including GetAllSubSectionsAsync, which adds missing sub-sections and drops obsolete ones.
 * Persistence is routed to SiteMinuteArchivedSectionService and to a URI under
 * minutes/{SiteMinuteId}/archive/{ArchivedSiteMinuteId}/sections.
 */
using BatMobile.Database;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Minute;

namespace BatMobile.Site.CompteRendu.Models.Archive
{
    /// <summary>
    /// Section lots notes d'un compte rendu archivé
    /// </summary>
    [SiteTable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [System.Serializable]
    public class ArchivedLotsNotes : LotsNotes, IArchivedMinuteData
    {
        /// <summary>
        /// Id du CR archivé
        /// </summary>
        public string ArchivedSiteMinuteId { get; set; }

        public ArchivedLotsNotes() { }

        public ArchivedLotsNotes(string id, string idRoot, string minuteId) : base(id, idRoot, minuteId) { }

        /// <summary>
        /// Takes the live section to copy and the archive entry id. The archived copy gets its own
        /// id but points at the same live minute.
        /// </summary>
        public ArchivedLotsNotes(string id, LotsNotes lotsNotes, string archivedSiteMinuteId) : base(id, lotsNotes)
        {
            SiteMinuteId = lotsNotes.SiteMinuteId;
            ArchivedSiteMinuteId = archivedSiteMinuteId;
        }

        /// <inheritdoc cref="LotsNotes.GetDocumentService"/>
        public override DocumentBaseService GetDocumentService() => new SiteMinuteArchivedSectionService<ArchivedLotsNotes>(this);

        /// <inheritdoc cref="LotsNotes.GetWebServiceRelativeURI"/>
        public override string GetWebServiceRelativeURI() =>
            SDK.Utils.UrlBuilder.Combine("minutes", SiteMinuteId, "archive", ArchivedSiteMinuteId, "sections"
        );

    }
}
