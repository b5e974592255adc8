/*
 * Holds the free-text comment and photos for one site control point, under an id made of a fixed
 * prefix followed by that control point's id. The web-service path is derived back from that id,
 * and the document service is built from this instance.
 */
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Synchronization.Services;
using BatMobile.SDK.Utils;
using System;
using System.Linq;

namespace BatMobile.Site.GrillesCotation.PointsControle
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class CommentsPointControleChantier : MultiIllustratedDocumentBase, IAncestorChild
    {
        /// <summary>
        /// Shared by id building and id parsing: GetPointControleChantierId strips exactly this
        /// many characters.
        /// </summary>
        private static string Prefix = "Comments" ;

        #region Properties

        public string IdRoot { get; set; }

        public string IdBien { get; set; }

        public string PieceChantierId { get; set; }

        public string PointControleId { get; set; }

        public string Comment { get; set; }


        #endregion Properties





        #region Constructeurs

        public CommentsPointControleChantier() : base() { }

        public CommentsPointControleChantier(string idRoot, string id) : base(id)
        {
            IdRoot = idRoot;
        }

        public CommentsPointControleChantier(string idRoot, string id, string idBien, string pieceChantierId, string pointControleId) :
            this(idRoot, id)
        {
            IdBien = idBien;
            PieceChantierId = pieceChantierId;
            PointControleId = pointControleId;
        }


        #endregion Constructeurs



        #region Methodes

        /// <summary>
        /// A control point with id "42" gives "Comments42".
        /// </summary>
        public static string GetDefaultIdFromPointControleChantier(PointControleChantier ptc) => Prefix + ptc.Id;

        /// <summary>
        /// Reverses GetDefaultIdFromPointControleChantier: "Comments42" gives "42". An id shorter
        /// than the prefix makes Substring throw.
        /// </summary>
        public string GetPointControleChantierId() => Id.Substring(Prefix.Length);

        /// <summary>
        /// For "Comments42" this combines "/pointcontroles/", "42" and "/comments".
        /// </summary>
        public override string GetWebServiceRelativeURI() => UrlBuilder.Combine(new string[] { "/pointcontroles/", this.GetPointControleChantierId(), "/comments" });

        public override DocumentBaseService GetDocumentService() => new CommentsPointControleChantierService(this);

        /// <summary>
        /// True only when the comment is blank or whitespace, there are no photos and the inherited
        /// Revision is blank.
        /// </summary>
        public bool IsDefault()
        {
            return string.IsNullOrWhiteSpace(Comment) &&
                !Photos.Any() &&
                string.IsNullOrWhiteSpace(Revision);
        }

        /// <summary>
        /// The ancestor is the root id set by the constructor.
        /// </summary>
        public string GetAncestorId()
        {
            return IdRoot;
        }
        #endregion Methodes




    }
}
