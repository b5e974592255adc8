/*
 * Picture attached to a site minute template, which can be turned into a picture for a concrete
 * minute. Its web service path is built from SiteMinuteTemplateId. CloneInPictureAsync fetches the
 * template photo's file through ResourceBringerService and creates a MinuteElementPicture with a
 * fresh id and a random .jpg name. It then copies the file content into a new PieceJointe attached
 * to that picture.
 */
namespace BatMobile.Site.CompteRendu.Templates
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using BatMobile.Database;
    using BatMobile.Services;
    using BatMobile.SDK.Utils;
    using BatMobile.Site.CompteRendu.Models.Elements;
    using BatMobile.Skeleton.Model;
    using BatMobile.Skeleton.Save;
    using BatMobile.Utils;
    using Newtonsoft.Json;
    using SolbeRia.PCL.ResourceBringer;
    using SQLite;

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class MinuteElementPictureTemplate : SingleIllustratedDocumentBase
    {
        public string SiteMinuteTemplateId { get; set; }

        /// <summary>
        /// Photo is read and written under the JSON key "Enclosure" and is not a SQLite column.
        /// </summary>
        [JsonProperty("Enclosure")]
        [Ignore]
        public override PieceJointe Photo { get; protected set; }

        #region Constructors

        public MinuteElementPictureTemplate()
        {
        }

        public MinuteElementPictureTemplate(string id, string minuteTemplateId) : base(id)
        {
            SiteMinuteTemplateId = minuteTemplateId;
        }

        #endregion Constructors

        #region Web Service API

        public override string GetWebServiceRelativeURI()
        {
            // The segments are combined in this order: the service root, "minutetemplates", the
            // template id, then "pictures".
            return UrlBuilder.Combine(new[] { "/referentielservices/", "minutetemplates", SiteMinuteTemplateId, "pictures" });
        }

        #endregion

        #region Private Methods

        private (string newPictureName, MinuteElementPicture newPicture) CreateNewPicture(string idRoot, string siteMinuteId, int reportNumber)
        {
            // A new GUID forms the file name, so every clone gets a distinct name unrelated to the
            // source file name.
            var photoName = $"{Guid.NewGuid()}.jpg";
            var newPicture = new MinuteElementPicture(IdFactory.CreateId(typeof(MinuteElementPicture)), idRoot, siteMinuteId, reportNumber);

            return (photoName, newPicture);
        }

        #endregion

        #region Public Methods

        public async Task<MinuteElementPicture> CloneInPictureAsync(string idRoot, string siteMinuteId, int reportNumber)
        {
            // The original file is requested with error handling set to Nothing. Availability is
            // checked on the result below.
            var resourceFile = await ResourceBringerService.Instance.BringResourceFileAsync(GetAttachmentKey(this.Photo.FileName), GetAttachmentWebServiceRelativeURI(this.Photo.FileName), ResourceOutputFormat.ORIGINAL, BringResourceErrorHandling.Nothing).NoSync();

            // When the file cannot be obtained, no picture is created and the caller receives
            // null.
            if (!resourceFile.ResourceAvailable)
                return null;

            var newPictureData = CreateNewPicture(idRoot, siteMinuteId, reportNumber);
            var newPictureName = newPictureData.newPictureName;
            var newPicture = newPictureData.newPicture;

            // The using block keeps the stream open only while PieceJointe.Create reads it, then
            // disposes it.
            using (var st = new FileStream(resourceFile.ResourcePath, FileMode.OpenOrCreate, FileAccess.Read))
            {
                // The new picture computes the attachment key from the new name, so the copy is
                // stored under the new picture rather than the template.
                var pjClone = await PieceJointe.Create(st, newPictureName, newPicture.GetAttachmentKey(newPictureName)).NoSync();
                newPicture.AddPieceJointe(pjClone);
            }

            return newPicture;
        }
        #endregion
    }
}
