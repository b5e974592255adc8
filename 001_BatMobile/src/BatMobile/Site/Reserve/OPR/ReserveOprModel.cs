/*
 * Defect model placed on a plan drawing. It holds a plan position, counter-defect details, an
 * OBVOBEX flag taken from the module id, and a warranty period. The constructor given a source
 * defect either inherits the source's step or computes the warranty. SetPositionAsync stores
 * positions after applying the inverse of the plan's transformation matrix, and GetPositionAsync
 * applies the matrix again on read. Clone keeps the identity, while Copy creates a new id.
 * InitFromPrevious and the Clone overloads carry the model's own fields across. The resolver
 * methods dispatch on this concrete type.
 */
using BatMobile.Database;
using BatMobile.SDK.Utils;
using BatMobile.Site.Assignation;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Models;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.Position;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.OPR
{
    #region OPR
    /// <summary>
    /// Handover defect placed on a plan drawing. Its module decides whether it is a OBVOBEX defect, and
    /// for OBVOBEX defects the warranty period is worked out from the plan's delivery and acceptance
    /// dates.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class ReserveOprModel : ReserveModelBase, IPositionnable2D
    {
        #region Override virtual methods

        /// <inheritdoc />
        public string IdPlan { get; set; }

        /// <summary>
        /// Contre-réserve de l'OPR
        /// </summary>
        [JsonProperty("IsContreReserve")]
        public bool IsContreReserve { get; set; }

        /// <summary>
        /// Details de la contre-réserve
        /// </summary>
        [JsonProperty("ContreReserveDescription")]
        public string ContreReserveDescription { get; set; }

        /// <summary>
        /// Indique si la reserve est une OBVOBEX
        /// </summary>
        [JsonProperty("IsObvobex")]
        public bool IsObvobex
        {
            // OBVOBEX status is not stored on its own. It is read from the module id, so changing
            // ReserveModuleId changes IsObvobex.
            get => string.Equals(ReserveModules.ReserveModules.ObvobexModule.Id, ReserveModuleId);
            set
            {
                // The setter only has an effect while no module is set. Once a module id exists,
                // assigning IsObvobex (as Clone does) leaves it unchanged.
                if (string.IsNullOrWhiteSpace(ReserveModuleId))
                {
                    ReserveModuleId = value
                        ? ReserveModules.ReserveModules.ObvobexModule.Id
                        : ReserveModules.ReserveModules.OprModule.Id;
                }
            }
        }

        /// <summary>
        /// Garantie de la Obvobex
        /// </summary>
        public Garanties GarantieObvobex { get; set; }

        /// <inheritdoc />
        public double PositionX { get; set; }

        /// <inheritdoc />
        public double PositionY { get; set; }

        /// <inheritdoc />
        public bool IsOutOfPlan { get; set; }

        /// <inheritdoc />
        [JsonIgnore]
        [Ignore]
        public override string EtapeValue => IsObvobex && GarantieObvobex != Garanties.None ? Root.Etapes.GetName(GarantieObvobex) : Etape;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves IdPlan and the module unset; only the description starts as an empty string
        /// rather than null.
        /// </summary>
        public ReserveOprModel()
        {
            ContreReserveDescription = string.Empty;
        }

        #endregion

        #region Methods

        #region Public methods

        /// <summary>
        /// SetEtape runs last, once IdPlan and the base fields are in place, because SetGarantie
        /// looks up the parent project.
        /// </summary>
        public ReserveOprModel(string idRoot, string idPlan, string id, int number, string reserveModuleId, IEnumerable<TacheEntreprise> issuerAssignations, ReserveModelBase from = null) : base(idRoot, id, number, reserveModuleId, issuerAssignations, from)
        {
            IdPlan = idPlan;
            ContreReserveDescription = string.Empty;
            SetEtape(from);
        }

        #region Model Methods
        /// <summary>
        /// Sets GarantieObvobex only for OBVOBEX defects whose parent project is a PlanModel. Otherwise the
        /// current value is kept.
        /// </summary>
        protected void SetGarantie()
        {
            if (IsObvobex)
            {
                if (GetParentProject() is PlanModel plan)
                {
                    var planInfos = plan.PlanInfos;
                    // No plan info, or a plan neither delivered nor received, gives Livraison.
                    if (planInfos == null || (!planInfos.IsDelivered && !planInfos.IsReceived))
                    {
                        GarantieObvobex = Garanties.Livraison;
                    }
                    else
                    {
                        // A missing date falls back to now and gives a zero difference, but the
                        // HasValue checks below still exclude it.
                        var now = DateTools.LocalTodayAtMidnightUtc();
                        var diffDelivery = now - (planInfos.DateLivraison ?? now);
                        var diffReception = now - (planInfos.DateReception ?? now);

                        // A delivery within 30 days takes precedence over acceptance. Example:
                        // delivered 10 days ago and accepted 500 days ago gives TrenteJours. Both
                        // branches require the date mode to be Date.
                        if (planInfos.IsDelivered && planInfos.DateLivraisonMode == DateModes.Date && planInfos.DateLivraison.HasValue && diffDelivery.Days <= 30)
                        {
                            GarantieObvobex = Garanties.TrenteJours;
                        }
                        else if (planInfos.IsReceived && planInfos.DateReceptionMode == DateModes.Date && planInfos.DateReception.HasValue)
                        {
                            // Days since acceptance: up to 365 gives Obvobex, up to 730 Biennale, up
                            // to 3650 Decennale. For example, 400 days gives Biennale. Beyond 3650
                            // days, or without a dated acceptance, GarantieObvobex is left as it was.
                            if (diffReception.Days <= 365)
                            {
                                GarantieObvobex = Garanties.Obvobex;
                            }
                            else if (diffReception.Days <= 730)
                            {
                                GarantieObvobex = Garanties.Biennale;
                            }
                            else if (diffReception.Days <= 3650)
                            {
                                GarantieObvobex = Garanties.Decennale;
                            }
                        }
                    }
                }
            }
        }

        protected void SetEtape(ReserveModelBase from = null)
        {
            // The source's step is inherited only when the source is an OPR defect with no
            // warranty, a non-empty step, and a step label present in the root's step list.
            // Otherwise Etape is left alone and only the warranty is computed.
            if (from is ReserveOprModel reserve && reserve.GarantieObvobex == Garanties.None && !string.IsNullOrEmpty(reserve.Etape) && Root.Etapes.ListEtapes.Any(etape => string.Equals(etape.Label, reserve.Etape)))
            {
                Etape = from.Etape;
            }
            else
            {
                SetGarantie();
            }
        }
        #endregion

        /// <inheritdoc />
        public override string GetParentId()
        {
            // The parent of this defect is its plan.
            return IdPlan;
        }

        public async Task<ClientReserve> GetClientReserveAsync()
        {
            // The client record key is ClientReserve.Prefix plus this defect's Id. GetOrCreate
            // also passes the root and plan ids for a new record.
            return await LazySerialization.GetAsync<ClientReserve>(ClientReserve.Prefix + Id).NoSync();
        }

        public async Task<ClientReserve> GetOrCreateClientReserveAsync()
        {
            return await LazySerialization.GetOrCreateAsync<ClientReserve>(ClientReserve.Prefix + Id, IdRoot, IdPlan).NoSync();
        }

        /// <summary>
        /// Change the reserve module.
        /// </summary>
        public async Task ChangeModuleAsync(ReserveModules.ReserveModule reserveModule)
        {
            // Does nothing when the module is already set. Otherwise the defect is renumbered from
            // the new module's counter for this site and plan, and given the temporary suffix.
            if (!string.Equals(reserveModule.Id, ReserveModuleId))
            {
                var accessService = ReserveAccessServiceFactory.CreateAccessService(reserveModule);
                var site = await LazySerialization.GetAsync<SiteModel>(IdRoot);
                ReserveModuleId = reserveModule.Id;
                Number = await accessService.IncrementCurrentNumberAsync(site, IdPlan);
                Suffixe = Numerotation.TemporarySuffixe;
                // Runs after ReserveModuleId is updated, so the history sees the new module.
                UpdateModuleHistory();

                // The step is cleared on the move to the OBVOBEX module, so a step label from the
                // previous module is not carried over.
                if (reserveModule.Id.Equals(ReserveModules.ReserveModules.ObvobexModule.Id) || ReserveModuleId.Equals(ReserveModules.ReserveModules.ObvobexModule.Id))
                {
                    Etape = null;
                }

                // Saving happens only when the module actually changed.
                await Save();
            }
        }

        /// <inheritdoc />
        public async Task SetPositionAsync(Point? position, bool setLocalisation = true)
        {
            var plan = await LazySerialization.GetAsync<PlanModel>(IdPlan).NoSync();
            // A missing plan or plan layout falls back to the identity matrix, which leaves
            // coordinates unchanged.
            var matrix = plan?.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();

            // A null position only marks the defect out of plan and keeps the previous PositionX
            // and PositionY.
            IsOutOfPlan = !position.HasValue;
            if (position.HasValue)
            {
                (Point transformedPosition, bool isOutOfPlan) = position.Value.TransformedPosition(matrix.Inverted());
                PositionX = transformedPosition.X;
                PositionY = transformedPosition.Y;

                if (setLocalisation)
                {
                    // The location lookup uses the point as given, not the stored coordinates. A
                    // null result keeps the current Localisation.
                    var specificLocalization = await plan.GetSpecificLocationFromPositionAsync(position.Value);
                    if (specificLocalization != null)
                    {
                        Localisation = specificLocalization;
                    }
                }
            }
        }

        /// <inheritdoc />
        public async Task<Point> GetPositionAsync()
        {
            var plan = await LazySerialization.GetAsync<PlanModel>(IdPlan).NoSync();
            // Applies the forward matrix, which reverses the conversion done in SetPositionAsync.
            var matrix = plan?.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();

            (Point position, bool _) = new Point(PositionX, PositionY).TransformedPosition(matrix);

            return position;
        }

        /// <inheritdoc />
        public async Task<bool> GetIsOutOfPlanAsync()
        {
            var plan = await LazySerialization.GetAsync<PlanModel>(IdPlan).NoSync();
            var matrix = plan?.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();

            (_, bool wasTransformed) = new Point(PositionX, PositionY).TransformedPosition(matrix);

            // True when the flag is set or when TransformedPosition returns true as its second
            // value for the stored point.
            return wasTransformed || IsOutOfPlan;
        }

        #endregion

        #region IDynamicCloneable

        /// <inheritdoc />
        public override object Clone()
        {
            // Keeps the same Id, number and issuer assignations. Because no source is passed, the
            // constructor computes the warranty, and Clone(this) then overwrites it with this
            // defect's value.
            ReserveOprModel newReserve = new ReserveOprModel(IdRoot, IdPlan, Id, Number, ReserveModuleId, IssuerAssignations);
            newReserve.Suffixe = Suffixe;
            newReserve.Clone(this);
            newReserve.IsContreReserve = IsContreReserve;
            newReserve.ContreReserveDescription = ContreReserveDescription;
            return newReserve;
        }

        #endregion

        #region IReserveConvertible

        /// <inheritdoc />
        public override async Task InitFromPrevious(ReserveModelBase previousReserve)
        {
            // Base fields first; only the out-of-plan flag is carried over from a previous OPR
            // defect, not the coordinates.
            await base.InitFromPrevious(previousReserve).NoSync();
            if (previousReserve is ReserveOprModel previousOprReserve)
            {
                IsOutOfPlan = previousOprReserve.IsOutOfPlan;
            }
        }

        #endregion

        #region IReserveCopiable

        /// <inheritdoc />
        public override void Clone(ReserveModelBase model)
        {
            // Base fields are copied first. The OPR-specific fields are copied only when the
            // source is a ReserveOprModel.
            base.Clone(model);
            if (model is ReserveOprModel lipModel)
            {
                IsOutOfPlan = lipModel.IsOutOfPlan;
                PositionX = lipModel.PositionX;
                PositionY = lipModel.PositionY;
                IdPlan = lipModel.IdPlan;
                IsObvobex = lipModel.IsObvobex;
                GarantieObvobex = lipModel.GarantieObvobex;
                IsContreReserve = lipModel.IsContreReserve;
                ContreReserveDescription = lipModel.ContreReserveDescription;
            }
        }

        /// <inheritdoc />
        public override ReserveModelBase Copy()
        {
            // Unlike Clone, Copy receives a new id and an empty issuer assignation list.
            ReserveOprModel newReserve = new ReserveOprModel(IdRoot, IdPlan, IdFactory.CreateId(typeof(ReserveOprModel)), Number, ReserveModuleId, new List<TacheEntreprise>());
            newReserve.Suffixe = Suffixe;
            newReserve.Copy(this);
            return newReserve;
        }

        #endregion

        #region IEditable

        /// <inheritdoc />
        public override bool CheckEquality(ReserveModelBase rmb)
        {
            // When the other defect is not an OPR model, only base equality is checked.
            return base.CheckEquality(rmb) && (!(rmb is ReserveOprModel oprModel) || (Tools.CheckStringsEquality(ContreReserveDescription, oprModel.ContreReserveDescription) && IsContreReserve.Equals(oprModel.IsContreReserve)));
        }

        /// <inheritdoc />
        public override bool CheckEquality(ReserveModelBase rmb, SolbeRia.Forms.Core.Forms.IFormTemplate reserveFormTemplate)
        {
            var fields = reserveFormTemplate.EnabledFields;
            var checkEtape = false;
            if (rmb is ReserveOprModel reserveOpr)
            {
                // The warranty is compared only when the template enables EtapeFieldId.
                checkEtape = Tools.CheckStringsEquality(ContreReserveDescription, reserveOpr.ContreReserveDescription) && IsContreReserve == reserveOpr.IsContreReserve && ((fields.Any(f => string.Equals(f.Id, "EtapeFieldId")) && GarantieObvobex == reserveOpr.GarantieObvobex) || !fields.Any(f => string.Equals(f.Id, "EtapeFieldId")));
            }
            // Unlike the overload above, a non-OPR rmb leaves checkEtape false, so the result is
            // false.
            return base.CheckEquality(rmb, reserveFormTemplate) && checkEtape;
        }
        #endregion

        #region Reserve resolver

        /// <inheritdoc />
        public override T Accept<T>(IReserveResolver<T> resolver)
        {
            // Double dispatch: the resolver picks its overload for ReserveOprModel.
            return resolver.Resolve(this);
        }

        /// <inheritdoc />
        public override async Task<T> AcceptAsync<T>(IReserveResolverAsync<T> resolver)
        {
            return await resolver.ResolveAsync(this).NoSync();
        }

        /// <inheritdoc />
        public override string GetSerialTypeName()
        {
            // Reports "ReserveBTPModel" rather than the class name as the serial type name.
            return "ReserveBTPModel";
        }

        #endregion

        #endregion
    }
    #endregion
}
