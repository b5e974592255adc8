/*
 * Represents a stored construction site that keeps the ids of its related documents and resolves
 * those documents on demand, mostly through LazySerialization keyed by the site id or through
 * database accessors. The id constructor creates fresh ids for a new site, and OnDeserialized and
 * Initialize fill in any ids still missing after loading. BeforeSaving packs the legacy GED folder
 * list into a text column, and Initialize unpacks it. Several ids are not stored at all but are
 * built from a type prefix plus the site id. Assignation rights, reserve numbering and the list of
 * synchronizable documents are all computed from these related documents.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Users;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Site.Affectations;
using BatMobile.Site.Archive;
using BatMobile.Site.Assignation;
using BatMobile.Site.Audit;
using BatMobile.Site.Audit.Elements.Edition;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Audit.FormTemplates.Composition;
using BatMobile.Site.Clients.SharedAreas;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GED.Folders;
using BatMobile.Site.GrillesCotation.Settings;
using BatMobile.Site.Infos;
using BatMobile.Site.Models;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Copy;
using BatMobile.Site.Suggestions;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Utils;
using BatMobile.Skeleton.Utils;
using Humanizer;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site
{
    /// <summary>
    /// Model d'un chantier dans BatMobile.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SiteModel : ProjectBase, IAffectationsSource, ISavable
    {
        /// <summary>
        /// Serial type name returned by GetSerialTypeName.
        /// </summary>
        public static readonly string Prefix = "Chantier";

        /// <summary>
        /// Cache filled on the first call to GetEntreprisesAsync. Nothing here clears it, so
        /// prestataire changes made later are not seen through the same instance.
        /// </summary>
        [JsonIgnore]
        private List<EntrepriseModel> _entreprises;
        
        /// <summary>
        /// Statut de désactivation du chantier.
        /// </summary>
        public bool IsDisabled { get; set; }
        
        /// <summary>
        /// IsArchived treats any non-zero value as archived.
        /// </summary>
        public ArchiveFlag ArchiveState { get; set; }

        /// <summary>
        /// Statut de non suppression du chantier.
        /// </summary>
        public bool IsUnremovable { get; set; }

        /// <summary>
        /// Date de suppression du chantier.
        /// </summary>
        public DateTime DateDeleted { get; set; }
        
        /// <summary>
        /// Used when creating a site: each related document gets a brand-new id from IdFactory, and
        /// the documents themselves are created lazily when first requested. RootZoneId is set only
        /// here and is not refilled after deserialization.
        /// </summary>
        public SiteModel(string id) : 
            base(id)
        {
            this.SiteInfosId = IdFactory.CreateId(typeof(SiteInfosModel));
            this.LocalisationsId = IdFactory.CreateId(typeof(LocalisationGroupChantierModel));
            this.EtapesId = IdFactory.CreateId(typeof(EtapeGroupChantierModel));
            this.RootZoneId = IdFactory.CreateId(typeof(ZoneModel));

            this.SiteFastCreationAuditElements = new SiteFastCreationAuditElements();
            // Starts at the NO_DATE_SELECTED marker instead of default(DateTime).
            this.DateDeleted = ApplicationServices.NO_DATE_SELECTED;
        }

        /// <summary>
        /// Default constructor, mainly used by the serialization processes.
        /// </summary>
        public SiteModel()
        {
        }

        /// <summary>
        /// Runs after deserialization and assigns an id only where none was read.
        /// SiteFastCreationAuditElements is excluded from both JSON and the table, so it is always
        /// rebuilt here.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            this.SiteInfosId = this.SiteInfosId ?? IdFactory.CreateId(typeof(SiteInfosModel));
            this.LocalisationsId = this.LocalisationsId ?? IdFactory.CreateId(typeof(LocalisationGroupChantierModel));
            this.EtapesId = this.EtapesId ?? IdFactory.CreateId(typeof(EtapeGroupChantierModel));

            this.SiteFastCreationAuditElements = new SiteFastCreationAuditElements();
        }

        /// <summary>
        /// Runs the base step first, then serializes the legacy folder list into
        /// DeprecatedListFolderGedBlob. Without this the stored column would keep its previous
        /// content.
        /// </summary>
        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();

            this.DeprecatedListFolderGedBlob = await serializer.SerializeAsync(this.DeprecatedListFolderGed).NoSync();
        }

        /// <summary>
        /// Reverses BeforeSaving after loading from the database. A null result becomes an empty
        /// list, and any missing ids are regenerated. Unlike OnDeserialized, an existing
        /// SiteFastCreationAuditElements is kept.
        /// </summary>
        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();

            var ged = await serializer.DeserializeFromInternalObjectAsync<List<Folder>>(this.DeprecatedListFolderGedBlob).NoSync();
            this.DeprecatedListFolderGed = ged ?? new List<Folder>();

            this.SiteInfosId = this.SiteInfosId ?? IdFactory.CreateId(typeof(SiteInfosModel));
            this.LocalisationsId = this.LocalisationsId ?? IdFactory.CreateId(typeof(LocalisationGroupChantierModel));
            this.EtapesId = this.EtapesId ?? IdFactory.CreateId(typeof(EtapeGroupChantierModel));

            this.SiteFastCreationAuditElements = this.SiteFastCreationAuditElements ?? new SiteFastCreationAuditElements();
        }

        //------ Data verification ------
        internal override async Task<List<ISavable>> CheckProjectConsistencyAsync()
        {
            // Collects the savables reported by the checks without saving them here.
            List<ISavable> toSave = new List<ISavable>();
            // Only BienModel parts that are not flagged ToDelete are checked; other part types are
            // skipped.
            IEnumerable<BienModel> items = (await PartsAccessor.GetPartsBySiteAsync(this.Id).NoSync()).OfType<BienModel>().Where(r => !r.ToDelete);
            foreach (BienModel bien in items)
            {
                toSave.AddRange(await bien.CheckConsistencyAsync().NoSync());
                toSave.AddRange(await bien.CheckConsistencyWithReferentielAsync().NoSync());
            }

            return toSave;
        }

        /// <summary>
        /// Serialized under the JSON key InfosChantierId, so the key stays fixed even if the
        /// property name changes.
        /// </summary>
        [JsonProperty("InfosChantierId")]
        public string SiteInfosId { get; set; }

        /// <summary>
        /// Synchronous counterpart of GetSiteInfosAsync; both resolve the same id under this site.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public SiteInfosModel SiteInfos => LazySerialization.GetOrCreate<SiteInfosModel>(this.Id, this.SiteInfosId);

        /// <summary>
        /// JSON-only carrier for the site infos. It has no column and is not read by SiteInfos or
        /// GetSiteInfosAsync.
        /// </summary>
        [JsonProperty("ChantierInfos")]
        [Ignore]
        public SiteInfosModel SiteInfosDto { get; set; }

        public async Task<SiteInfosModel> GetSiteInfosAsync()
        {
            return await LazySerialization.GetOrCreateAsync<SiteInfosModel>(this.Id, this.SiteInfosId);
        }

        /// <summary>
        /// GetLotsAsync does not use this id; it queries lots by the site id instead.
        /// </summary>
        [JsonProperty("LotsId")]
        public string LotsId { get; set; }

        public async Task<IEnumerable<LotChantierModel>> GetLotsAsync()
        {
            return await SitesAccessor.GetLotsByChantierAsync(this.Id).NoSync();
        }

        [JsonProperty("RootZoneId")]
        public string RootZoneId { get; set; }

        public async Task<ZoneModel> GetRootZoneAsync()
        {
            return await LazySerialization.GetOrCreateAsync<ZoneModel>(this.Id, this.RootZoneId).NoSync();
        }

        [JsonProperty("LocalisationsId")]
        public string LocalisationsId { get; set; }

        public async Task<LocalisationGroupChantierModel> GetLocalisationsAsync()
        {
            return await LazySerialization.GetOrCreateAsync<LocalisationGroupChantierModel>(this.Id, this.LocalisationsId).NoSync();
        }

        [JsonProperty("EtapesId")]
        public string EtapesId { get; set; }

        [Ignore]
        public EtapeGroupChantierModel Etapes => LazySerialization.GetOrCreate<EtapeGroupChantierModel>(this.Id, this.EtapesId);

        public async Task<EtapeGroupChantierModel> GetEtapesAsync()
        {
            return await LazySerialization.GetOrCreateAsync<EtapeGroupChantierModel>(this.Id, this.EtapesId);
        }

        [JsonProperty("IntervenantsId")]
        public string IntervenantsId { get; set; }

        [JsonProperty("PrestatairesId")]
        public string PrestatairesId { get; set; }

        /// <summary>
        /// Loads the site's prestataires and resolves each one's entreprise. Null results are
        /// dropped and duplicates are removed using EntrepriseModel's equality. The result is
        /// cached in _entreprises for later calls.
        /// </summary>
        public async Task<List<EntrepriseModel>> GetEntreprisesAsync()
        {
            if (this._entreprises == null)
            {
                IEnumerable<PrestataireModel> prestataires = await AssignationsAccessor.GetPrestatairesByChantierAsync(this.Id).NoSync();
                List<EntrepriseModel> entreprises = (await EnumerableTools.SelectAsync<PrestataireModel, EntrepriseModel>(prestataires, p => p.GetEntrepriseAsync())).ToList();
                this._entreprises = entreprises.Where(e => e != null).Distinct().ToList();
            }

            return this._entreprises;
        }

        /// <summary>
        /// Derived from the site id instead of being stored, so it is the same every time for a
        /// given site.
        /// </summary>
        [Ignore]
        private string AffectationId => Affectations.AffectationModel.GetDocumentId(this.Id);

        public async Task<AffectationBase> GetAffectationsAsync()
        {
            return await LazySerialization.GetOrCreateAsync<Affectations.AffectationModel>(this.Id, this.AffectationId).NoSync();
        }

        [JsonIgnore]
        [Ignore]
        protected string SuggestionsId => ChantierSuggestions.GetFileId(this.Id);

        public async Task<ChantierSuggestions> GetSuggestionsAsync()
        {
            return await LazySerialization.GetOrCreateAsync<ChantierSuggestions>(this.Id, this.SuggestionsId).NoSync();
        }

        [JsonIgnore]
        [Column("DeprecatedListFolderGedBlob")]
        public string DeprecatedListFolderGedBlob { get; set; }

        [JsonProperty("ListFolderGed")]
        [Ignore]
        protected List<Folder> DeprecatedListFolderGed { get; set; }

        [JsonProperty("GedId")]
        public string GedId { get; set; }

        /// <summary>
        /// Builds an in-memory folder set, seeded from the legacy list, that uses the same id as
        /// the stored document. It is not saved here.
        /// </summary>
        private GedFolders GetDefaultGEDFolders()
        {
            string id = GedFolders.PREFIX + this.Id;
            GedFolders folders = new GedFolders(this.Id, id);
            if (this.DeprecatedListFolderGed != null)
            {
                folders.AddRange(this.DeprecatedListFolderGed);
            }

            return folders;
        }

        public async Task<GedFolders> GetListFolderGedAsync()
        {
            string id = GedFolders.PREFIX + this.Id;
            // GetAsync rather than GetOrCreateAsync, so when the document is absent the default
            // built from the legacy list is returned instead of an empty new one.
            GedFolders folders = await LazySerialization.GetAsync<GedFolders>(id).NoSync();
            return folders ?? this.GetDefaultGEDFolders();
        }

        [JsonIgnore]
        [Ignore]
        protected string GrilleCotationSettingsId => GrilleCotationSettings.Prefix + this.Id;

        public async Task<GrilleCotationSettings> GetGrilleCotationSettingsAsync()
        {
            return await LazySerialization.GetOrCreateAsync<GrilleCotationSettings>(this.Id, this.GrilleCotationSettingsId).NoSync();
        }

        [JsonIgnore]
        [Ignore]
        protected string CachedReservesId => CachedReserves.Prefix + this.Id;

        public async Task<CachedReserves> GetCachedReservesAsync()
        {
            return await LazySerialization.GetOrCreateAsync<CachedReserves>(this.Id, this.CachedReservesId).NoSync();
        }

        /// <summary>
        /// Does nothing if settings already exist for this site. Otherwise it creates them, fills
        /// them with the default form templates for the default audit module, and saves them.
        /// changeSyncFlag chooses Save over SaveForImport.
        /// </summary>
        protected async Task InitializeDefaultAuditSettingsAsync(bool changeSyncFlag)
        {
            AuditFormTemplateSettings auditSettings = await LazySerialization.GetAsync<AuditFormTemplateSettings>(AuditFormTemplateSettings.Prefix + this.Id);
            if (auditSettings == null)
            {
                auditSettings = new AuditFormTemplateSettings(this.Id, AuditFormTemplateSettings.Prefix + this.Id);
                await auditSettings.UpdateFormsAsync(AuditModule.GetDefaultAuditModuleId(this.Id), await AuditFormTemplateAccessor.GetDefaultAuditFormTemplatesAsync());
                if (changeSyncFlag)
                {
                    await auditSettings.Save().NoSync();
                }
                else
                {
                    await auditSettings.SaveForImport().NoSync();
                }
            }
        }

        public async Task<List<AuditModule>> GetAuditModulesAsync()
        {
            return (await AuditAccessor.GetAuditModulesBySiteAsync(this.Id).NoSync()).ToList();
        }

        public async Task InitializeDefaultAuditModuleAsync(bool changeSyncFlag)
        {
            // The default module id comes from the site id. A new object is built on every call,
            // so calling this again writes over the existing default module.
            AuditModule defaultAuditModule = new AuditModule(this.Id, AuditModule.GetDefaultAuditModuleId(this.Id)) { IsDefault = true };
            await defaultAuditModule.InitializeDefaultAuditAsync(changeSyncFlag);
            // Settings are created after the module's audit is initialized and refer to the same
            // default module id.
            await this.InitializeDefaultAuditSettingsAsync(changeSyncFlag);
            if (changeSyncFlag)
            {
                await defaultAuditModule.Save().NoSync();
            }
            else
            {
                await defaultAuditModule.SaveForImport().NoSync();
            }
        }

        [JsonIgnore]
        [Ignore]
        protected string AdvancedAssignationsId => AdvancedAssignations.Prefix + this.Id;

        public async Task<AdvancedAssignations> GetAdvancedAssignationsAsync()
        {
            return await LazySerialization.GetOrCreateAsync<AdvancedAssignations>(this.Id, this.AdvancedAssignationsId).NoSync();
        }

        /// <summary>
        /// Supervisors get every lot and role of the site. Other users get the taches of the
        /// assignations they have rights to, with duplicates removed.
        /// </summary>
        public async Task<IEnumerable<ITacheChantier>> GetAssignationRightsTachesAsync(UserDto user)
        {
            if (await user.IsSupervisor(this))
            {
                IEnumerable<ITacheChantier> lots = await SitesAccessor.GetLotsByChantierAsync(this.Id).NoSync();
                IEnumerable<RoleChantierModel> roles = await SitesAccessor.GetRolesByChantierAsync(this.Id).NoSync();
                return lots.Concat<ITacheChantier>(roles);
            }

            // All GetTacheAsync calls are started first and then awaited together.
            List<Task<ITacheChantier>> tachesUser = (await this.GetAssignationRightsAssignationsAsync(user)).Select(a => a.GetTacheAsync()).ToList();
            ITacheChantier[] taches = await Task.WhenAll(tachesUser);
            return taches.Distinct().ToList();
        }

        public async Task<IEnumerable<AssignationModel>> GetAssignationRightsAssignationsAsync(UserDto user)
        {
            IEnumerable<AssignationModel> assignationsChantier = await this.GetAllAssignationModelsAsync();
            if (await user.IsSupervisor(this))
            {
                return assignationsChantier;
            }

            // Non-supervisors: their own tache/entreprise pairs are expanded with the pairs that
            // EntreprisesAssignations maps them to. The combined list is deduplicated and matched
            // against the site's assignations.
            AdvancedAssignations advancedAssignations = await this.GetAdvancedAssignationsAsync().NoSync();
            IEnumerable<TacheEntreprise> tachesEntreprisesUser = advancedAssignations.GetUserTachesEntreprises(user.UserKey);
            List<TacheEntreprise> tachesEntreprises = new List<TacheEntreprise>();
            foreach (TacheEntreprise tacheEntrepriseUser in tachesEntreprisesUser)
            {
                if (advancedAssignations.EntreprisesAssignations.ContainsKey(tacheEntrepriseUser))
                {
                    tachesEntreprises.AddRange(advancedAssignations.EntreprisesAssignations[tacheEntrepriseUser]);
                }
            }

            List<AssignationModel> assignations = new List<AssignationModel>();
            // Example: if the user holds pair A and A maps to [B, C], the pairs checked are B, C,
            // A. Any pair with no matching assignation is dropped.
            foreach (TacheEntreprise tacheEntreprise in tachesEntreprises.Concat(tachesEntreprisesUser).Distinct())
            {
                // Matches on the (Tache id, Entreprise id) pair. A missing Tache or Entreprise
                // contributes a null id.
                AssignationModel newAssignation = assignationsChantier.FirstOrDefault(a => new TacheEntreprise(a.Tache?.Id, a.Entreprise?.Id).Equals(tacheEntreprise));
                if (newAssignation != null)
                {
                    assignations.Add(newAssignation);
                }
            }

            return assignations;
        }

        /// <summary>
        /// Combines prestataires and intervenants and keeps only the assignations whose tache
        /// resolves to a non-null value. The async filter runs on the thread pool.
        /// </summary>
        public async Task<IEnumerable<AssignationModel>> GetAllAssignationModelsAsync()
        {
            IEnumerable<AssignationModel> prestataires = await AssignationsAccessor.GetPrestatairesByChantierAsync(this.Id).NoSync();
            IEnumerable<AssignationModel> intervenants = await AssignationsAccessor.GetIntervenantsByChantierAsync(this.Id).NoSync();
            IEnumerable<AssignationModel> assignations = prestataires.Concat(intervenants);
            return await Task.Run<IEnumerable<AssignationModel>>(async () => await EnumerableTools.WhereAsync(assignations, async a => await a.GetTacheAsync() != null));
        }

        [Ignore]
        private string NumerotationId => Numerotation.GetFileId(this.Id);

        /// <summary>
        /// If no numbering document exists yet, one is created, seeded and saved. Later calls then
        /// just load it.
        /// </summary>
        public async Task<Numerotation> GetNumerotationChantierAsync(CancellationToken ct = default)
        {
            Numerotation numerotationChantier = await LazySerialization.GetAsync<Numerotation>(this.NumerotationId).NoSync();
            if (numerotationChantier == null)
            {
                numerotationChantier = await LazySerialization.GetOrCreateAsync<Numerotation>(this.Id, this.NumerotationId).NoSync();
                // Seed value: the highest reserve Number in the root zone. For example, reserves
                // 3, 7 and 5 give 7, and no reserves give 0.
                int nbReserve = 0;
                await Task.Run(async () =>
                {
                    ZoneModel rootZone = await this.GetRootZoneAsync().NoSync();
                    foreach (ReserveModelBase res in (await rootZone.GetReservesAsync(ct).NoSync()).Where(r => r != null))
                    {
                        // Cancellation is checked for each reserve. Cancelling here throws before
                        // Save, leaving the created numbering unsaved by this call.
                        ct.ThrowIfCancellationRequested();
                        nbReserve = Math.Max(res.Number, nbReserve);
                    }
                }, ct).NoSync();
                numerotationChantier.SetCurrentNumber(nbReserve);
                await numerotationChantier.Save().NoSync();
            }

            return numerotationChantier;
        }

        [JsonIgnore]
        [Ignore]
        protected string SharedAreasContactsId => SharedAreasContacts.Prefix + this.Id;

        public async Task<SharedAreasContacts> GetSharedAreasContactsAsync()
        {
            return await LazySerialization.GetOrCreateAsync<SharedAreasContacts>(this.Id, this.SharedAreasContactsId).NoSync();
        }

        [JsonIgnore]
        [Ignore]
        public SiteFastCreationAuditElements SiteFastCreationAuditElements { get; set; }

        public override string GetSerialTypeName() => Prefix;

        /// <summary>
        /// Gathers the documents to synchronize: those from the base, then those from the site
        /// infos, then all documents under the root zone.
        /// </summary>
        public override async Task<IEnumerable<ISynchronizable>> GetDocumentsAsync()
        {
            List<ISynchronizable> docs = new List<ISynchronizable>(await base.GetDocumentsAsync().NoSync());
            SiteInfosModel siteInfos = await this.GetSiteInfosAsync();
            docs.AddRange(await siteInfos.GetDocumentsAsync().NoSync());
            docs.AddRange(await (await this.GetRootZoneAsync().NoSync()).GetAllDocumentsAsync().NoSync());
            return docs;
        }

        public bool IsArchived()
        {
            return this.ArchiveState != 0;
        }
    }
}
