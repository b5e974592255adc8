/*
 * Stores a reserve's marker on a plan as a persisted document, keeping its coordinates in the
 * plan's untransformed space. SetPositionAsync loads the plan and stores the point mapped through
 * the inverted reserves matrix, while GetPositionAsync maps stored coordinates forward through the
 * same matrix, so both must resolve the same plan for a point to round-trip. A missing plan or
 * reserves layer gives the identity matrix, and coordinates then pass through unchanged.
 */
using BatMobile.Database;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Skeleton.Model;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve.Position;
using BatMobile.Utils;
using Newtonsoft.Json;
using SkiaSharp;
using System;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using SQLite;
using Newtonsoft.Json.Linq;
using BatMobile.Site.GrillesCotation.PointsControle;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using SolbeRia.XForms.PdfViewer;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Save;

namespace BatMobile.Site.GrillesCotation.PositionnableItem
{
    /// <summary>
    /// Persisted in a standard database table and sent to the web service under the path that
    /// GetWebServiceRelativeURI returns.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class PositionnableItemModel : DocumentBase, IPositionnable2D, IAncestorChild
    {
        #region Propriétés

        [JsonProperty("IdBien")]
        public string IdBien { get; set; }

        [JsonProperty("IdRoot")]
        [Column(nameof(IdRoot))]
        public string IdRoot { get; set; }

        [JsonProperty("IdPlan")]
        [Column(nameof(IdPlan))]
        public string IdPlan { get; set; }

        [JsonProperty("IdReserve")]
        [Column(nameof(IdReserve))]
        public string IdReserve { get; set; }

        /// <summary>
        /// Position de l'item en x 
        /// </summary>
        public double PositionX { get; set; }

        /// <summary>
        /// Position de l'item en y
        /// </summary>
        public double PositionY { get; set; }

        /// <summary>
        /// Stored flag only; GetIsOutOfPlanAsync also consults the transform, so use that method to
        /// know whether the marker lies off the plan.
        /// </summary>
        public bool IsOutOfPlan { get; set; }

        #endregion


        #region Construction

        /// <summary>
        /// Instancie une nouvelle instance de <see cref="PositionnableItemModel"/>
        /// </summary>
        /// <param name="idRoot">Identifiant BrandRoot (sujet)</param>
        /// <param name="idBien">ID du bien auquel l'item correspond</param>
        /// <param name="id">ID de l'item</param>
        private PositionnableItemModel(string idRoot, string idBien, string id) : base(id)
        {
            IdRoot = idRoot;
            IdBien = idBien;
        }

        /// <summary>
        /// Instancie une nouvelle instance de <see cref="PositionnableItemModel"/>
        /// </summary>
        public PositionnableItemModel() : base() { }

        /// <summary>
        /// Instancie une nouvelle instance de <see cref="PositionnableItemModel"/>
        /// </summary>
        /// <param name="idRoot">Identifiant BrandRoot (sujet)</param>
        /// <param name="idBien">ID du bien auquel l'item correspond</param>
        /// <param name="id">ID de l'item</param>
        /// <param name="idPlan">ID du plan associé</param>
        /// <param name="idReserve">ID de la réserve associé</param>
        public PositionnableItemModel(string idRoot, string idBien, string id, string idPlan, string idReserve) : this(idRoot, idBien, id)
        {
            IdPlan = idPlan;
            IdReserve = idReserve;
            // A newly created item has no coordinates yet, so it starts off the plan until
            // SetPositionAsync receives a point.
            IsOutOfPlan = true;
        }

        #endregion

        #region Méthodes publiques

        public string GetAncestorId() => IdRoot;

        #region GetSetPosition

        /// <summary>
        /// Modifie la position de l'item.
        /// </summary>
        /// <param name="position">Nouvelle position</param>
        public async Task SetPositionAsync(Point? position, bool setLocalisation = true)
        {
            PlanModel plan = await LazySerialization.GetAsync<PlanModel>(IdPlan).NoSync();
            SKMatrix matrix = plan?.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();
            // A null position only marks the item out of plan; PositionX and PositionY keep their
            // previous values, which GetPositionAsync still transforms.
            IsOutOfPlan = !position.HasValue;
            if (position.HasValue)
            {
                (Point inversedPos, bool _) = PointTools.TransformedPosition(position.Value, matrix.Inverted());
                // The incoming point is in displayed coordinates, and storing its inverse-mapped
                // form lets GetPositionAsync's forward transform return it. Example: with a matrix
                // scaling by 2, displayed (100, 40) is stored as (50, 20).
                PositionX = inversedPos.X;
                PositionY = inversedPos.Y;

                // The location lookup needs the plan and uses the displayed point; passing false
                // for setLocalisation moves the marker without touching the reserve's location
                // text.
                if (setLocalisation && plan != null)
                {
                    // Set localisation
                    string localisation = await plan.GetSpecificLocationFromPositionAsync(position.Value);
                    // A null lookup leaves the reserve's existing location text as it was.
                    if (localisation != null)
                    {
                        var reserve = await LazySerialization.GetAsync<ReserveGdcModel>(IdReserve).NoSync();
                        reserve.Localisation = localisation;
                    }
                }
            }
        }

        public async Task<Point> GetPositionAsync()
        {
            PlanModel plan = await LazySerialization.GetAsync<PlanModel>(IdPlan).NoSync();
            SKMatrix matrix = plan?.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();
            // Item1 is the displayed point; the flag in the second item is ignored here.
            return PointTools.TransformedPosition(new Point(PositionX, PositionY), matrix).Item1;
        }

        public async Task<bool> GetIsOutOfPlanAsync()
        {
            PlanModel plan = await LazySerialization.GetAsync<PlanModel>(IdPlan).NoSync();
            SKMatrix matrix = plan?.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();
            // Off the plan when either the flag returned with the transformed point or the stored
            // flag is set, so clearing IsOutOfPlan alone does not bring a point back on the plan.
            return PointTools.TransformedPosition(new Point(PositionX, PositionY), matrix).Item2 || IsOutOfPlan;
        }

        #endregion

        public override string GetWebServiceRelativeURI() => "/pois/";

        #endregion
    }
}
