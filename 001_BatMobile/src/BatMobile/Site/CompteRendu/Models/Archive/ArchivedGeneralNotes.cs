/*
 * Applies the same archive wrapper to the general-notes section. It inherits the GeneralNotes
 * content and adds ArchivedSiteMinuteId, so the section is saved and synchronized under the
 * archived minute rather than the live one.
 */
using BatMobile.Database;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Minute;

namespace BatMobile.Site.CompteRendu.Models.Archive
{
    [SiteTable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [System.Serializable]
    public class ArchivedGeneralNotes : GeneralNotes, IArchivedMinuteData
    {
        /// <summary>
        /// Id du compte rendu archivé
        /// </summary>
        public string ArchivedSiteMinuteId { get; set; }

        public ArchivedGeneralNotes() { }

        public ArchivedGeneralNotes(string id, string idRoot, string minuteId) : base(id, idRoot, minuteId) { }

        /// <summary>
        /// Used to archive a live section. The content comes through the base copy under the new
        /// id. The live minute id and the archive id are then set, and GetWebServiceRelativeURI
        /// needs both as path segments.
        /// </summary>
        public ArchivedGeneralNotes(string id, GeneralNotes general, string archivedSiteMinuteId) : base(id, general)
        {
            SiteMinuteId = general.SiteMinuteId;
            ArchivedSiteMinuteId = archivedSiteMinuteId;
        }

        /// <inheritdoc cref="LotsNotes.GetDocumentService"/>
        public override DocumentBaseService GetDocumentService() => new SiteMinuteArchivedSectionService<ArchivedGeneralNotes>(this);

        /// <inheritdoc cref="LotsNotes.GetWebServiceRelativeURI"/>
        public override string GetWebServiceRelativeURI() =>
            SDK.Utils.UrlBuilder.Combine("minutes", SiteMinuteId, "archive", ArchivedSiteMinuteId, "sections"
        );
    }
}
