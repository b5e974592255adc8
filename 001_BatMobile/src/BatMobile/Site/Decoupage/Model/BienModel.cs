/*
 * Keeps one site section's links to grille-chantier copies of referential grilles, to reserves, to
 * points of interest placed on plans and to a navigation backup, all reached through static
 * accessors keyed by the chantier id (IdRoot) and this model's Id. Saved grille copies come from
 * GrillesAccessor, while copies for newly configured grilles are built from the root's grille
 * settings and held in _newGrillesChantier until Save prunes them. GetDocumentsAsync combines the
 * base documents with grilles, reserves, their comments and points of interest for
 * synchronization. The consistency checks do not save anything themselves; they return ISavable
 * lists for the caller to save. Deserialization and the id-taking constructors fill in the
 * obsolete grille id and the navigation backup id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Runtime.Serialization;
using Xamarin.Forms;
using BatMobile.Database.Accessors;
using SolbeRia.PCL.SDK;
using Task = System.Threading.Tasks.Task;
using BatMobile.Synchronization;
using BatMobile.Database;
using Newtonsoft.Json;
using SQLite;
using BatMobile.Skeleton;
using BatMobile.Site.GrillesCotation;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.GrillesCotation.Settings;
using BatMobile.Site.GrillesCotation.Navigation;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Comments;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Utils;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Users;
using BatMobile.Synchronization.Services;
using BatMobile.Referentiel.GrillesCotation;
using BatMobile.Referentiel.GrillesCotation.PointsControle;
using BatMobile.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Decoupage.Model
{
    [SiteTable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [Serializable]
    public class BienModel : SectionBaseModel
    {
        #region Properties

        /// <summary>
        /// Written to JSON but ignored by SQLite; ConvertAsync treats a null value as data that
        /// still has to be migrated from ObsoleteGrilleId, and nothing in this class assigns it.
        /// </summary>
        [JsonProperty("GrilleChantierIds")]
        [Ignore]
        protected HashSet<string> _grilleChantierIds { get; set; }

        /// <summary>
        /// Key used by GetNavigationBackupAsync to find or create the lazily serialized
        /// NavigationBackup.
        /// </summary>
        [JsonProperty("NavigationBackupId")]
        [Column("NavigationBackupId")]
        public string NavigationBackupId { get; set; }

        /// <summary>
        /// Read and written under the JSON name "GdcId"; ConvertAsync uses it as the id of the
        /// single grille copy it creates or fetches.
        /// </summary>
        [JsonProperty("GdcId")]
        public string ObsoleteGrilleId { get; set; }

        /// <summary>
        /// Only saved copies whose IdGrille matches a referential grille of this chantier are kept;
        /// for example, saved copies for grilles A, B and C with referential grilles A and C give
        /// the copies for A and C. The Where is deferred, so the filter runs again each time the
        /// result is enumerated.
        /// </summary>
        protected async Task<IEnumerable<GrilleCotationChantierModel>> GetGrillesChantierAsync()
        {
            var ret = new List<GrilleCotationChantierModel>();

            var currentGrilles = await LoadGrillesChantierAsync().NoSync();

            var grillesRef = await GrillesAccessor.GetGrillesByChantierAsync(IdRoot).NoSync();

            // return only existing grilles
            return currentGrilles
                .Where(currentGrille =>
                   grillesRef.Any(grille => string.Equals(grille.Id, currentGrille.IdGrille)));
        }

        public Task<NavigationBackup> GetNavigationBackupAsync()
        {
            // Keyed by NavigationBackupId together with the chantier id and this Id.
            return LazySerialization.GetOrCreateAsync<NavigationBackup>(NavigationBackupId, IdRoot, Id);
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Pending copies survive between calls, so repeated GetNewGrillesChantierAsync calls
        /// return the same instances instead of building new ones.
        /// </summary>
        protected List<GrilleCotationChantierModel> _newGrillesChantier = new List<GrilleCotationChantierModel>();

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves both ids unset; OnDeserialized fills them after deserialization.
        /// </summary>
        public BienModel() : base()
        {
        }

        /// <summary>
        /// Each model built with an id gets fresh ids for its obsolete grille and its navigation
        /// backup.
        /// </summary>
        public BienModel(string idRoot) : base(idRoot)
        {
            ObsoleteGrilleId = IdFactory.CreateId(typeof(GrilleCotationChantierModel));
            NavigationBackupId = IdFactory.CreateId(typeof(NavigationBackup));
        }

        public BienModel(string idRoot, string id) : base(idRoot, id)
        {
            ObsoleteGrilleId = IdFactory.CreateId(typeof(GrilleCotationChantierModel));
            NavigationBackupId = IdFactory.CreateId(typeof(NavigationBackup));
        }

        #endregion

        /// <summary>
        /// Order of the result: documents of each saved grille copy (unfiltered by the referential,
        /// pending copies excluded), then each reserve directly followed by its comments document,
        /// then every point of interest.
        /// </summary>
        protected async Task<IEnumerable<ISynchronizable>> GetSpecificDocumentsAsync()
        {
            var documents = new List<ISynchronizable>();

            var grillesChantier = await LoadGrillesChantierAsync().NoSync();
            foreach (var grille in grillesChantier)
            {
                documents.AddRange(await grille.GetDocumentsAsync().NoSync());
            }

            var reserves = await GetAllReservesAsync().NoSync();
            foreach (var reserve in reserves)
            {
                documents.Add(reserve);
                documents.Add(await reserve.GetReserveCommentsAsync().NoSync());
            }

            documents.AddRange(await GetPositionnablesAsync().NoSync());

            return documents;
        }

        /// <summary>
        /// Runs only when _grilleChantierIds is null and ObsoleteGrilleId is set; the copy is tied
        /// to the first grille in the root settings, or to a null referential id when the settings
        /// list none.
        /// </summary>
        protected async Task<List<ISavable>> ConvertAsync()
        {
            var toSave = new List<ISavable>();
            if (_grilleChantierIds == null && !string.IsNullOrEmpty(ObsoleteGrilleId))
            {
                var gdcSettings = await (await GetRootAsync().NoSync()).GetGrilleCotationSettingsAsync().NoSync();
                var referentielGrilleId = (await gdcSettings.GetGrillesAsync().NoSync()).FirstOrDefault()?.Id;
                var grille = await LazySerialization.GetOrCreateAsync<GrilleCotationChantierModel>(ObsoleteGrilleId, IdRoot, Id, referentielGrilleId).NoSync();
                // When a copy comes back, it is returned along with whatever its own ConvertAsync
                // returns.
                if (grille != null)
                {
                    toSave.Add(grille);
                    toSave.AddRange(await grille.ConvertAsync().NoSync());
                }
            }

            return toSave;
        }

        public async Task<IEnumerable<PositionnableItemModel>> GetPoisAsync()
        {
            return await ReservesAccessor.GetPoisByBienAsync(Id).NoSync();
        }

        /// <summary>
        /// Double dispatch: passing this lets the resolver pick its BienModel overload.
        /// </summary>
        public override T Resolve<T>(IDecoupageResolver<T> resolver)
        {
            return resolver.Resolve(this);
        }

        /// <summary>
        /// Unlike GetGrillesChantierAsync, no check against the referential is made here.
        /// </summary>
        protected async Task<IEnumerable<GrilleCotationChantierModel>> LoadGrillesChantierAsync()
        {
            var currentGrilles = await GrillesAccessor.GetGrillesChantierByBienAsync(Id).NoSync();
            return currentGrilles;
        }

        /// <summary>
        /// Copies and referential grilles are matched by referential grille id only.
        /// </summary>
        protected bool AreSimilarGrille(GrilleCotationChantierModel grilleChantier, GrilleCotation grille)
        {
            return string.Equals(grilleChantier.IdGrille, grille.Id);
        }

        /// <summary>
        /// Adds a pending copy for every grille in the root settings that has neither a saved nor a
        /// pending copy, then removes pending copies whose grille left the settings. Example:
        /// settings A and B with a saved copy for A add a pending copy for B; if the settings later
        /// list only A, that copy is removed.
        /// </summary>
        protected async Task<IEnumerable<GrilleCotationChantierModel>> GetNewGrillesChantierAsync()
        {
            var gdcSettings = await (await GetRootAsync().NoSync()).GetGrilleCotationSettingsAsync().NoSync();

            var grilles = await gdcSettings.GetGrillesAsync().NoSync();
            var grillesChantier = await LoadGrillesChantierAsync().NoSync();
            foreach (var grille in grilles.Where(grille => !grillesChantier.Any(grilleChantier => AreSimilarGrille(grilleChantier, grille))))
            {
                if (!_newGrillesChantier.Any(grilleChantier => AreSimilarGrille(grilleChantier, grille)))
                {
                    // The copy id is built from the type, this Id and the grille id.
                    _newGrillesChantier.Add(new GrilleCotationChantierModel(GrilleCotationIdFactory.CreateId(typeof(GrilleCotationChantierModel), Id, grille.Id), IdRoot, Id, grille.Id));
                }
            }

            // ToList takes a snapshot, because removing from _newGrillesChantier while iterating
            // over it directly would throw.
            foreach (var newGrilleChantier in _newGrillesChantier.Where(grilleChantier => !grilles.Any(grille => AreSimilarGrille(grilleChantier, grille))).ToList())
            {
                _newGrillesChantier.Remove(newGrilleChantier);
            }

            return _newGrillesChantier;
        }

        /// <summary>
        /// After refreshing the pending list, keeps only the copies for which IsDefaultAsync(true)
        /// returns true; the snapshot again allows removal during the loop.
        /// </summary>
        protected async Task ComputeNewGrillesChantierAsync()
        {
            foreach (var grilleChantier in (await GetNewGrillesChantierAsync().NoSync()).ToList())
            {
                if (!await grilleChantier.IsDefaultAsync(true).NoSync())
                {
                    _newGrillesChantier.Remove(grilleChantier);
                }
            }
        }

        /// <summary>
        /// Get all grilles of chantier (preloaded and unsaved yet)
        /// </summary>
        public async Task<IEnumerable<GrilleCotationChantierModel>> GetAllGrillesChantierAsync()
        {
            // Saved copies filtered by the referential come first, followed by the pending ones,
            // which are the same instances held in _newGrillesChantier.
            var ret = new List<GrilleCotationChantierModel>();
            ret.AddRange(await GetGrillesChantierAsync().NoSync());
            ret.AddRange(await GetNewGrillesChantierAsync().NoSync());
            return ret;
        }

        /// <summary>
        /// Get all reserve ids for the building
        /// </summary>
        public async Task<IEnumerable<string>> GetAllReserveIds()
        {
            // Only reserves of the GDC module are counted.
            var gdcReserves = await ReservesAccessor.GetReservesIdsByBienAndModuleAsync(Id, ReserveModules.GdcModule.Id).NoSync();
            return gdcReserves;
        }

        /// <summary>
        /// Get all GDC reserves for the building
        /// </summary>
        public async Task<IEnumerable<ReserveGdcModel>> GetReservesGDCAsync()
        {
            // Cast throws InvalidCastException if the accessor returns an item that is not a
            // ReserveGdcModel.
            return (await ReservesAccessor.GetReservesByBienAndModuleAsync(Id, ReserveModules.GdcModule.Id).NoSync()).Cast<ReserveGdcModel>().ToList();
        }

        /// <summary>
        /// Get all reserve for the building
        /// </summary>
        public async Task<IEnumerable<ReserveModelBase>> GetAllReservesAsync()
        {
            return await ReservesAccessor.GetReservesByBienAsync(Id).NoSync();
        }

        /// <summary>
        /// Create a new point of interest on a plan
        /// </summary>
        /// <param name="plan">plan</param>
        /// <param name="reserve">reserve in Grille De Cotation module</param>
        /// <param name="x">x position of the new point of interest</param>
        /// <param name="y">y position of the new point of interest</param>
        /// <returns>PositionnableItemModel</returns>
        public async Task<PositionnableItemModel> AddPoiAsync(PlanModel plan, ReserveGdcModel reserve, double x = double.NaN, double y = double.NaN)
        {
            // Delegates to CreatePoiAsync.
            var poi = await CreatePoiAsync(plan, reserve, x, y).NoSync();
            return poi;
        }

        /// <summary>
        /// The point gets a new id on each call and is not saved here; NaN is the default that
        /// marks a missing coordinate.
        /// </summary>
        public async Task<PositionnableItemModel> CreatePoiAsync(PlanModel plan, ReserveGdcModel reserve, double x = double.NaN, double y = double.NaN)
        {
            PositionnableItemModel poi;
            // If either coordinate is NaN no position is set, so (3, NaN) gives an unpositioned
            // point.
            if (double.IsNaN(x) || double.IsNaN(y))
            {
                poi = new PositionnableItemModel(IdRoot, Id, IdFactory.CreateId(typeof(PositionnableItemModel)), plan.Id, reserve.Id);
            }
            else
            {
                poi = new PositionnableItemModel(IdRoot, Id, IdFactory.CreateId(typeof(PositionnableItemModel)), plan.Id, reserve.Id);
                await poi.SetPositionAsync(new Point(x, y), true);
            }
            return poi;
        }

        public async Task<IEnumerable<PositionnableItemModel>> GetPositionnablesAsync()
        {
            return await ReservesAccessor.GetPoisByBienAsync(Id).NoSync();
        }

        /// <summary>
        /// Get all available points of interest for the building
        /// </summary>
        /// <returns>PositionnableItemModel</returns>
        public async Task<IEnumerable<PositionnableItemModel>> GetPositionnablesAvailableAsync()
        {
            // Points flagged ToDelete are dropped, and the result is materialized.
            return (await GetPositionnablesAsync().NoSync()).Where(p => !p.ToDelete).ToList();
        }

        /// <summary>
        /// Get the point of interest for a reserve of GDC
        /// </summary>
        /// <param name="reserve">reserve of GDC module</param>
        /// <returns>PositionnableItemModel</returns>
        public async Task<PositionnableItemModel> GetPositionnableItemFromReserveAsync(ReserveGdcModel reserve)
        {
            // Returns the single point the accessor reports for the reserve, whereas the next
            // method asks for every valid point.
            return await ReservesAccessor.GetPoiByReserveAsync(reserve.Id).NoSync();
        }

        public async Task<IEnumerable<PositionnableItemModel>> GetAllPositionableItemsFromReserveAsync(ReserveGdcModel reserve)
        {
            return await ReservesAccessor.GetValidPoisByReserveAsync(reserve.Id).NoSync();
        }

        /// <summary>
        /// Get plans for a specific BienModel
        /// </summary>
        /// <returns>IEnumerable of plan</returns>
        public async Task<IEnumerable<PlanModel>> GetPlansAsync()
        {
            // Plans are the PlanModel entries among the abstract projects loaded for this section.
            var abstractProjects = await LoadAbstractProjectsAsync().NoSync();
            return abstractProjects.OfType<PlanModel>().ToList();
        }
        /// <summary>
        /// Get the plan based on the point of interest
        /// </summary>
        /// <param name="poi">point of interest</param>
        /// <returns>PlanModel</returns>
        public async Task<PlanModel> GetPlanFromPositionnableItemAsync(PositionnableItemModel poi)
        {
            // Get plans
            IEnumerable<PlanModel> plans = await GetPlansAsync().NoSync();
            // Null when no plan has the point's IdPlan.
            return plans.FirstOrDefault(p => string.Equals(poi.IdPlan, p.Id));
        }

        /// <summary>
        /// Get a specific positionnable item 
        /// </summary>
        /// <param name="reserve">reserve</param>
        /// <param name="plan">plan</param>
        /// <returns>PositionnableItemModel</returns>
        public async Task<PositionnableItemModel> GetPositionableItemFromPlanReserveAsync(ReserveGdcModel reserve, PlanModel plan)
        {
            var pos = await GetPositionnablesAvailableAsync().NoSync();
            // Searches only points not flagged ToDelete; null when no point matches both the
            // reserve and the plan.
            return pos.FirstOrDefault(poi => string.Equals(poi.IdReserve, reserve.Id) && string.Equals(poi.IdPlan, plan.Id));
        }

        /// <summary>
        /// Get the plan on which the reserve is positioned
        /// </summary>
        /// <param name="reserve">reserve of GDC module</param>
        /// <returns>PlanModel</returns>
        public async Task<PlanModel> GetPlanFromReserveAsync(ReserveGdcModel reserve)
        {
            // Null results at either step, an unpositioned reserve or a missing plan, both end in
            // null.
            var poi = await GetPositionnableItemFromReserveAsync(reserve).NoSync();
            // Reserve is linked to a plan
            if (poi != null)
            {
                return await GetPlanFromPositionnableItemAsync(poi).NoSync();
            }
            return null;
        }


        /// <summary>
        /// Fixe inconsistency of the description of the building
        /// </summary>
        public async Task<List<ISavable>> CheckConsistencyAsync()
        {
            // The GDC reserves are loaded once and passed to the check of every saved grille copy.
            var toSave = new List<ISavable>();
            var reserves = await GetReservesGDCAsync().NoSync();
            await ConvertAsync().NoSync();

            foreach (var grilleChantier in await GrillesAccessor.GetGrillesChantierByBienAsync(Id).NoSync())
            {
                toSave.AddRange(await grilleChantier.CheckConsistencyAsync(reserves).NoSync());
            }
            // This model is added only when some grille copy returned something to save, so an
            // unchanged section gives an empty list.
            if (toSave.Any())
            {
                toSave.Add(this);
            }
            return toSave;
        } 

        public bool IsGrillesDataAvailable()
        {
            // Grille data counts as available for every current user who is not a subcontractor.
            return !Session.CurrentUser.IsSubcontractor();
        }

        /// <summary>
        /// For a subcontractor the list is returned empty. Otherwise a reserve is detached when its
        /// control point is missing from the referential grilles of the kept copies or its
        /// PieceChantierId is missing from their pieces; for example, with points P1 and P2 and
        /// piece X, a reserve on (P3, X) or (P1, Y) is detached, while (P1, X) stays.
        /// </summary>
        public async Task<List<ISavable>> CheckConsistencyWithReferentielAsync()
        {
            var toSave = new List<ISavable>();

            // without grilles data, neither the referential nor the reserves of the grilles can be checked
            if (IsGrillesDataAvailable())
            {
                var reserves = await GetReservesGDCAsync().NoSync();

                // check reserves are valid regarding referential
                if (reserves.Any())
                {
                    var grillesChantier = await GetGrillesChantierAsync().NoSync();
                    var ptsControle = new List<PointControle>();
                    var piecesChantierIds = new List<string>();
                    foreach (var grille in grillesChantier)
                    {
                        var grilleRef = await grille.GetGrilleAsync().NoSync();
                        var ptcs = await grilleRef.GetPointsControleAsync().NoSync();
                        ptsControle.AddRange(ptcs);
                        piecesChantierIds.AddRange(grille.PieceChantierIds);
                    }
                    foreach (var reserve in reserves)
                    {
                        // All with a negated test means no control point matches; when the list is
                        // empty, every reserve is detached.
                        if (ptsControle.All(pointControle => !string.Equals(pointControle.Id, reserve.PointControleId)) ||
                            !piecesChantierIds.Contains(reserve.PieceChantierId))
                        {
                            reserve.DetatchFromPointControle();
                            toSave.Add(reserve);
                        }
                    }
                }

                // check grille chantier to be consistent regarding referential
                foreach (var grille in await LoadGrillesChantierAsync().NoSync())
                {
                    toSave.AddRange(await grille.CheckConsistencyWithReferentielAsync().NoSync());
                }
            }

            return toSave;
        }

        public override async Task<IEnumerable<ISynchronizable>> GetDocumentsAsync()
        {
            // Base documents come first, followed by the section-specific ones.
            var documents = new List<ISynchronizable>(await base.GetDocumentsAsync().NoSync());

            documents.AddRange(await GetSpecificDocumentsAsync().NoSync());

            return documents;
        }

        public override async Task<IEnumerable<ISynchronizable>> GetDocumentsAsync(IEnumerable<PartBaseModel> allProjects)
        {
            // Same order as the parameterless overload, with the base given the full project list.
            var documents = new List<ISynchronizable>(await base.GetDocumentsAsync(allProjects).NoSync());

            documents.AddRange(await GetSpecificDocumentsAsync().NoSync());

            return documents;
        }

        #region Serialization

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            // The ?? operator replaces only null, so an empty id read from data stays empty.
            ObsoleteGrilleId = ObsoleteGrilleId ?? IdFactory.CreateId(typeof(GrilleCotationChantierModel));
            NavigationBackupId = NavigationBackupId ?? IdFactory.CreateId(typeof(NavigationBackup));
        }

        #endregion

        #region Save
        public override async Task Save()
        {
            // Pending copies are pruned before the base save runs.
            await ComputeNewGrillesChantierAsync().NoSync();
            await base.Save().NoSync();
        }

        #endregion

        #region WebService

        /// <summary>
        /// Combined by UrlBuilder from the fixed "/biens/" segment.
        /// </summary>
        public override string GetWebServiceRelativeURI() => UrlBuilder.Combine("/biens/");

        /// <summary>
        /// Each call returns a new service that wraps this model.
        /// </summary>
        public override DocumentBaseService GetDocumentService() => new BienService(this);

        #endregion
    }
}
