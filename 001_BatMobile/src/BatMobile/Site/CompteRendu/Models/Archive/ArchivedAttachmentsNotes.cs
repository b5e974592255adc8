/*
 * Represents an attachments-notes section stored inside an archived minute. It carries two keys:
 * SiteMinuteId for the live minute and ArchivedSiteMinuteId for the archive entry. The copying
 * constructor builds one from a live AttachmentsNotes. The overrides send synchronization through
 * SiteMinuteArchivedSectionService and a path made of minutes, SiteMinuteId, archive,
 * ArchivedSiteMinuteId and sections, in that order.
 */
using BatMobile.Database;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Minute;

namespace BatMobile.Site.CompteRendu.Models.Archive
{
    /// <summary>
    /// Attachments notes d'un compte rendu archivé
    /// </summary>
    [SiteTable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [System.Serializable]
    public class ArchivedAttachmentsNotes : AttachmentsNotes, IArchivedMinuteData
    {
        /// <summary>
        /// L'id du CR associé aux AttachmentsNotes archivées 
        /// </summary>
        public string ArchivedSiteMinuteId { get; set; }

        public ArchivedAttachmentsNotes() { }

        public ArchivedAttachmentsNotes(string id, string idRoot, string minuteId) : base(id, idRoot, minuteId) { }

        /// <summary>
        /// Copies the section content through the base copy constructor under the new id, then
        /// records the live minute and the archive entry it belongs to.
        /// </summary>
        public ArchivedAttachmentsNotes(string id, AttachmentsNotes attachmentsNotes, string archivedSiteMinuteId) : base(id, attachmentsNotes)
        {
            // Both ids are path segments in GetWebServiceRelativeURI, so they must be set before
            // synchronizing.
            SiteMinuteId = attachmentsNotes.SiteMinuteId;
            ArchivedSiteMinuteId = archivedSiteMinuteId;
        }

        /// <inheritdoc cref="LotsNotes.GetDocumentService"/>
        public override DocumentBaseService GetDocumentService() => new SiteMinuteArchivedSectionService<ArchivedAttachmentsNotes>(this);

        /// <inheritdoc cref="LotsNotes.GetWebServiceRelativeURI"/>
        public override string GetWebServiceRelativeURI() =>
            SDK.Utils.UrlBuilder.Combine("minutes", SiteMinuteId, "archive", ArchivedSiteMinuteId, "sections"
        );
    }
}
