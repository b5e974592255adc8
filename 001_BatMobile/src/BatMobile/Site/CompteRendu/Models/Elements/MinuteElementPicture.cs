/*
 * Minute photo document whose image is held as an attachment. Clone makes an in-memory copy with
 * the same id and metadata. MarkAsNewAsync clears the revision, flags the document and its stubs
 * for upload, then saves. CloneAsync fetches the original image file and builds a new temporary or
 * regular picture with a fresh id, a new file name and a copy of the image.
 */
using BatMobile.CouchDB.Attachments;
using BatMobile.CouchDB.Document;
using BatMobile.Database;
using BatMobile.Services;
using BatMobile.SDK.Utils;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SolbeRia.PCL.ResourceBringer;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Models.Elements
{
    /// <summary>
    /// Classe représentant une photo de compte rendu
    /// </summary>
    [SiteTable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [System.Serializable]
    public class MinuteElementPicture : SingleIllustratedDocumentBase, IAncestorChild
    {
        /// <summary>
        /// Id de la section de compte rendu
        /// </summary>
        public string IdRoot { get; set; }

        /// <summary>
        /// Id du compte rendu associé
        /// </summary>
        public string SiteMinuteId { get; set; }

        /// <summary>
        /// Numéro du CR
        /// </summary>
        public int ReportNumber { get; set; }

        /// <summary>
        /// Photo
        /// </summary>
        [JsonProperty("Enclosure")]
        [SQLite.Ignore]
        public override PieceJointe Photo { get; protected set; }

        public MinuteElementPicture() { }

        public MinuteElementPicture(string id, string idRoot, string minuteId, int reportNumber) : base(id)
        {
            IdRoot = idRoot;
            SiteMinuteId = minuteId;
            ReportNumber = reportNumber;
        }

        /// <summary>
        /// Pictures are addressed per minute, not per section, so IdRoot takes no part in the path.
        /// </summary>
        public override string GetWebServiceRelativeURI()
        {
            return UrlBuilder.Combine("minutes", SiteMinuteId, "pictures");
        }

        /// <summary>
        /// Fonction permettant de clone la MinuteElementPicture
        /// </summary>
        /// <returns></returns>
        public MinuteElementPicture Clone()
        {
            // Also copies the revision and action flag, so the copy keeps the same stored
            // identity. A null Photo throws here, because Photo.Clone is called on it.
            return new MinuteElementPicture
            {
                Id = Id,
                IdRoot = IdRoot,
                SiteMinuteId = SiteMinuteId,
                ReportNumber = ReportNumber,
                Photo = Photo.Clone(),
                LastEditor = LastEditor,
                Revision = Revision,
                DateRevision = DateRevision,
                Version = Version,
                ActionFlag = ActionFlag
            };
        }

        /// <summary>
        /// Method to mark a new Document so it can be posted / synchronized
        /// </summary>
        /// <returns></returns>
        public async Task MarkAsNewAsync()
        {
            // Update Document information
            Revision = null;
            ActionFlag = ActionFlag.ToUpdate;

            // Only DefaultAttachmentStub entries are flagged; other attachment types keep their
            // current flag.
            foreach (var attachment in Attachments.GetAll().Values.OfType<DefaultAttachmentStub>())
            {
                //mark attachment to update so it will be posted too
                attachment.ActionFlag = ActionFlag.ToUpdate;
            }

            // Runs after all flags are set, so the persisted document includes them.
            await Save();
        }

        public string GetAncestorId()
        {
            return IdRoot;
        }

        /// <summary>
        /// Temporary variant: the file name starts with PieceJointe.TagTemp and the id comes from
        /// the TempMinuteElementPicture type. Section, minute and report number are copied from
        /// this picture.
        /// </summary>
        private (string, TempMinuteElementPicture) CreateNewTempPicture()
        {
            string newPictureName = $"{PieceJointe.TagTemp}{System.Guid.NewGuid()}.jpg";
            TempMinuteElementPicture cloneTempPicture = new TempMinuteElementPicture(IdFactory.CreateId(typeof(TempMinuteElementPicture)), this.IdRoot, this.SiteMinuteId, this.ReportNumber);
            return (newPictureName, cloneTempPicture);
        }

        /// <summary>
        /// Regular variant: a bare GUID file name and a MinuteElementPicture id, with the same
        /// section, minute and report number.
        /// </summary>
        private (string, MinuteElementPicture) CreateNewPicture()
        {
            string newPictureName = $"{System.Guid.NewGuid()}.jpg";
            MinuteElementPicture cloneTempPicture = new MinuteElementPicture(IdFactory.CreateId(typeof(MinuteElementPicture)), this.IdRoot, this.SiteMinuteId, this.ReportNumber);
            return (newPictureName, cloneTempPicture);
        }

        public async Task<MinuteElementPicture> CloneAsync(bool createTempPicture)
        {
            // Requests the original-format file with BringResourceErrorHandling.Nothing. Whether
            // the file can be used is then judged only from ResourceAvailable.
            var resourceFile = await ResourceBringerService.Instance.BringResourceFileAsync(
                GetAttachmentKey(Photo.FileName),
                GetAttachmentWebServiceRelativeURI(Photo.FileName),
                ResourceOutputFormat.ORIGINAL,
                BringResourceErrorHandling.Nothing
            ).NoSync();

            if (!resourceFile.ResourceAvailable)
            {
                // Without a local copy of the image there is no clone, so callers must handle
                // null.
                return null;
            }
            // Both helpers fit one deconstruction because the temporary picture is used through
            // its MinuteElementPicture base.
            var (newPictureName, newMinuteElementPicture) = createTempPicture ? this.CreateNewTempPicture() : this.CreateNewPicture();

            // The stream stays open only for the awaited PieceJointe.Create call, so the data must
            // be read before that call returns.
            using (FileStream st = new FileStream(resourceFile.ResourcePath, FileMode.OpenOrCreate, FileAccess.Read))
            {
                // The new picture derives the attachment key from the new name, so the copy does
                // not share the source's key.
                PieceJointe pjClone = await PieceJointe.Create(
                    st, newPictureName, newMinuteElementPicture.GetAttachmentKey(newPictureName)
                ).NoSync();

                newMinuteElementPicture.AddPieceJointe(
                    pjClone
                );
            }
            // This method calls no Save; the caller decides when to persist the new picture.
            return newMinuteElementPicture;
        }
    }
}
