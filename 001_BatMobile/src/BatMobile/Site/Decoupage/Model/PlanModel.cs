/*
 * Plan node of the site split tree. ReservesPlan and PlanScales are nested objects kept in string
 * blob columns: BeforeSaving writes the blobs, and Initialize or OnDeserialized rebuild the
 * objects, replacing null with a fresh instance. PlanInfos, LocalizedAreas and WorkingAreas are
 * separate documents fetched through LazySerialization under keys formed by a prefix followed by
 * the plan Id. Reserves are queried by plan id, and GetDocumentsAsync collects them with their
 * comments for synchronization. Scale values come from the server's ReservesPlan.PlanScale when it
 * is non-zero, and from the local PlanScales otherwise.
 */
using BatMobile.Database;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Plan;
using BatMobile.Site.Plan.WorkingAreas;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using Newtonsoft.Json;
using SolbeRia.XForms.PdfViewer;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Decoupage.Model
{
    [System.Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class PlanModel : PartBaseModel
    {
        /// <summary>
        /// Key of the PlanInfos document: PlanInfos.Prefix followed by the plan Id. Both the
        /// PlanInfos property and GetPlanInfosAsync look the document up under this key.
        /// </summary>
        [SQLite.Ignore]
        protected string PlanInfosId { get { return Infos.PlanInfos.Prefix + this.Id; } }
        /// <summary>
        /// LocalizedAreas and WorkingAreas use the same scheme of prefix plus plan Id.
        /// </summary>
        protected string LocalizedAreasId { get { return LocalizedAreas.Prefix + this.Id; } }
        protected string WorkingAreasId { get { return WorkingAreas.Prefix + this.Id; } }

        /// <summary>
        /// SQLite copy of ReservesPlan. It is filled in BeforeSaving and read back in Initialize,
        /// and it is kept out of JSON because ReservesPlan is serialized there directly.
        /// </summary>
        [JsonIgnore]
        [SQLite.Column("ReservesPlanBlob")]
        public string ReservesPlanBlob { get; set; }
        /// <summary>
        /// Travels in JSON but is not a SQLite column; locally it is stored only through
        /// ReservesPlanBlob.
        /// </summary>
        [JsonProperty(nameof(ReservesPlan))]
        [SQLite.Ignore]
        public ReservesPlan ReservesPlan { get; set; }

        /// <summary>
        /// PlanScales is neither in JSON nor a column itself, so this blob is its only storage.
        /// </summary>
        [JsonIgnore]
        [SQLite.Column("PlanScalesBlob")]
        public string PlanScalesBlob { get; set; }
        [JsonIgnore]
        [SQLite.Ignore]
        public PlanScales PlanScales { get; set; }

        /// <summary>
        /// The photo is held by ReservesPlan. When ReservesPlan is null, reading returns null and a
        /// set is dropped.
        /// </summary>
        [JsonIgnore]
        [SQLite.Ignore]
        public override PieceJointe Photo
        {
            get { return ReservesPlan?.Photo; }
            protected set { if (ReservesPlan != null) ReservesPlan.Photo = value; }
        }

        [JsonIgnore]
        [SQLite.Ignore]
        public PlanInfos PlanInfos
        {
            // Synchronous twin of GetPlanInfosAsync. When nothing is stored, it returns a new
            // unsaved PlanInfos, unless the plan is flagged ToRemove, in which case it returns
            // null.
            get
            {
                PlanInfos planInfos = LazySerialization.Get<PlanInfos>(this.PlanInfosId);
                if (planInfos == null && this.ActionFlag != CouchDB.Document.ActionFlag.ToRemove)
                {
                    return new PlanInfos(IdRoot, Id, PlanInfosId);
                }
                return planInfos;
            }
        }

        /// <summary>
        /// A PlanScale of 0 means the server has given no scale.
        /// </summary>
        public bool HasServerScale => ReservesPlan.PlanScale != 0;

        /// <summary>
        /// Example: server PlanScale 0 and local scale 50 gives 50; server PlanScale 100 gives 100,
        /// whatever the local value.
        /// </summary>
        [JsonIgnore]
        [SQLite.Ignore]
        public double ActualPlanScale => ReservesPlan.PlanScale == 0 ? PlanScales.LocalPlanScale : ReservesPlan.PlanScale;

        /// <summary>
        /// The choice depends on PlanScale, not on RealLenght, so the server length is used
        /// whenever the server scale is non-zero.
        /// </summary>
        [JsonIgnore]
        [SQLite.Ignore]
        public double ActualRealLength => ReservesPlan.PlanScale == 0 ? PlanScales.LocalRealLength : ReservesPlan.RealLenght;

        public PlanModel() { }

        /// <summary>
        /// Instancie un plan.
        /// </summary>
        /// <param name="idRoot">Identifiant du site parent.</param>
        /// <param name="id">Identifiant du plan.</param>
        public PlanModel(string idRoot, string id) : base(idRoot, id)
        {
            // Both nested objects are created here so that members which dereference ReservesPlan
            // or PlanScales work on a fresh plan.
            ReservesPlan = new ReservesPlan(this.IdRoot, this.Id);
            PlanScales = new PlanScales();
        }


        /// <summary>
        /// Retourne la taille du plan en pixels.
        /// </summary>
        /// <returns>Les dimensions du plan en pixels.</returns>
        public async Task<Size> GetPlanSizeAsync()
        {
            // Stored dimensions are used only when both are non-zero. Example: width 800 and
            // height 0 falls through to opening and measuring the plan document.
            if (ReservesPlan.PlanWidth != 0 && ReservesPlan.PlanHeight != 0)
            {
                return new Size(ReservesPlan.PlanWidth, ReservesPlan.PlanHeight);
            }

            // The stream is disposed after measuring, and the measured size is returned without
            // being stored in ReservesPlan.
            using (Stream planSource = await PlanHelper.GetPlanStreamAsync(this))
            {
                Size documentSize = await DocumentHelper.GetDocumentSizeFromStreamAsync(planSource);
                return documentSize;
            }
        }

        /// <summary>
        /// Retourne les informations générales sur le plan, comme la liste des documents à joindre ou les indications
        /// pour la navigation sur le plan.
        /// </summary>
        public async Task<PlanInfos> GetPlanInfosAsync()
        {
            // Same fallback as the PlanInfos property: a new, unsaved instance when none is stored
            // and the plan is not flagged ToRemove.
            PlanInfos planInfos = await LazySerialization.GetAsync<PlanInfos>(this.PlanInfosId).NoSync();
            if (planInfos == null && this.ActionFlag != CouchDB.Document.ActionFlag.ToRemove)
            {
                return new PlanInfos(IdRoot, Id, PlanInfosId);
            }
            return planInfos;
        }

        public async Task<LocalizedAreas> GetLocalizedAreasAsync()
        {
            return await LazySerialization.GetAsync<LocalizedAreas>(LocalizedAreasId).NoSync();
        }

        public async Task<WorkingAreas> GetWorkingAreasAsync()
        {
            return await LazySerialization.GetAsync<WorkingAreas>(this.WorkingAreasId).NoSync();
        }

        /// <summary>
        /// Récupère les identifiants des réserves levées sur ce plan, sans vérifier si ces réserves existent encore ou non.
        /// </summary>
        public async Task<IEnumerable<string>> GetAllReserveIds()
        {
            // Reads ids straight from the reserves table by plan id.
            return await Database.Accessors.ReservesAccessor.GetReservesIdsByPlanAsync(this.Id).NoSync();
        }

        public override async Task<IEnumerable<Site.Reserve.Base.ReserveModelBase>> GetReservesByModuleAsync(string moduleId, CancellationToken ct = default)
        {
            return await Database.Accessors.ReservesAccessor.GetReservesByPlanAndModuleAsync(this.Id, moduleId).NoSync();
        }

        public override async Task<IEnumerable<Site.Reserve.Base.ReserveModelBase>> GetReservesAsync(CancellationToken ct = default)
        {
            return await Database.Accessors.ReservesAccessor.GetReservesByPlanAsync(this.Id).NoSync();
        }

        public override T Resolve<T>(IDecoupageResolver<T> resolver)
        {
            return resolver.Resolve(this);
        }

        /// <summary>
        /// Builds the synchronization set: the base documents first, then, for each reserve, the
        /// reserve followed by its comments document.
        /// </summary>
        public override async Task<IEnumerable<ISynchronizable>> GetDocumentsAsync()
        {
            IList<ISynchronizable> documents = new List<ISynchronizable>(await base.GetDocumentsAsync().NoSync());
            IEnumerable<Site.Reserve.Base.ReserveModelBase> reserves = await GetReservesAsync().NoSync();

            foreach (Site.Reserve.Base.ReserveModelBase reserve in reserves)
            {
                documents.Add(reserve);
                documents.Add(await reserve.GetReserveCommentsAsync().NoSync());
            }

            return documents;
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            // JSON deserialization can leave the nested objects null; recreating them keeps
            // HasServerScale and the Actual* properties usable.
            this.ReservesPlan = this.ReservesPlan ?? new ReservesPlan(this.IdRoot, this.Id);
            PlanScales = PlanScales ?? new PlanScales();
        }

        public override string GetSerialTypeName()
        {
            return "Plan";
        }

        public async Task<string> GetSpecificLocationFromPositionAsync(Point position)
        {
            LocalizedAreas localizedAreas = await GetLocalizedAreasAsync().NoSync();
            if (localizedAreas != null)
            {
                IEnumerable<LocalizedArea> areas = await localizedAreas.GetLocalizedAreasAsync().NoSync();
                // When areas overlap, the first one containing the point wins; if no area contains
                // it, the result is null.
                LocalizedArea area = areas.FirstOrDefault(localizedArea => localizedArea.ContainsPoint(position));

                return area?.Localisation;
            }
            else
            {
                return null;
            }
        }

        public override async Task BeforeSaving(SDK.Serialization.ISerializer serializer)
        {
            // The base hook runs first, then the scales are merged and both blobs are written.
            await base.BeforeSaving(serializer).NoSync();

            // The stored LocalPlanScale and LocalRealLength take precedence over this instance's
            // values, which are kept only when no saved plan or scales exist. This must run before
            // the blobs are written so the blob holds the copied values.
            PlanModel currentlySavedPlan = await LazySerialization.GetAsync<PlanModel>(Id);
            if (currentlySavedPlan?.PlanScales is PlanScales currentlySavedPlanScales)
            {
                double currentLocalPlanScale = currentlySavedPlanScales.LocalPlanScale;
                PlanScales.LocalPlanScale = currentLocalPlanScale;
                PlanScales.LocalRealLength = currentlySavedPlanScales.LocalRealLength;
            }

            ReservesPlanBlob = await serializer.SerializeAsync(this.ReservesPlan).NoSync();
            PlanScalesBlob = await serializer.SerializeAsync(this.PlanScales).NoSync();
        }

        public override async Task Initialize(SDK.Serialization.ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();

            // Reverses BeforeSaving. A null result from the blob is replaced by a fresh object, as
            // in OnDeserialized.
            this.ReservesPlan = await serializer.DeserializeFromInternalObjectAsync<ReservesPlan>(this.ReservesPlanBlob).NoSync();
            this.ReservesPlan = this.ReservesPlan ?? new ReservesPlan(this.IdRoot, this.Id);

            this.PlanScales = await serializer.DeserializeFromInternalObjectAsync<PlanScales>(this.PlanScalesBlob).NoSync();
            this.PlanScales = this.PlanScales ?? new PlanScales();
        }

        /// <summary>
        /// Each call creates a new service bound to this plan.
        /// </summary>
        public override DocumentBaseService GetDocumentService() => new PlanService(this);
    }
}
