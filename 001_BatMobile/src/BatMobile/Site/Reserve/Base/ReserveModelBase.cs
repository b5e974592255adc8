using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using System.Linq;
using System.ComponentModel;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.Forms.Core.Values;
using SolbeRia.Forms.Core.Forms;
using BatMobile.SDK.Serialization;
using BatMobile.SDK.Utils;
using BatMobile.Database;
using BatMobile.Services;
using BatMobile.Site.Assignation;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Site.Models;
using BatMobile.FormTemplates;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Skeleton.Synchronization;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Utils;
using BatMobile.Site.Reserve.Comments;
using BatMobile.Site.Reserve.History;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Site.Reserve.OPR;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.Base
{
    /// <summary>
    /// Abstract base for site defects. The list and dictionary members are ignored by SQLite and
    /// stored through the string blob columns. BeforeSaving fills those columns and Initialize
    /// reads them back. JSON uses the members directly, and OnDeserialized fills in anything
    /// missing.
    /// </summary>
    [Serializable]
    public abstract class ReserveModelBase : MultiIllustratedDocumentBase, ICommitPropertyFilter, IUniqueNumber, ISavable, ICopyable<ReserveModelBase>, ISiteFormValues, IAncestorChild
    {
        /// <summary>Valeurs de State, celles de <see cref="ReserveState"/>.</summary>
        public const int STATE_PENDING = (int)ReserveState.Pending, STATE_LEVE = (int)ReserveState.Raised, STATE_LIVRE = (int)ReserveState.Corrected, STATE_CLOS = (int)ReserveState.Validated, STATE_ABANDON = (int)ReserveState.Aborted;

        /// <summary>
        /// In JSON this is written under the FormValues name without type names. The SQLite blob,
        /// written in BeforeSaving, uses automatic type names instead.
        /// </summary>
        [JsonProperty(nameof(FormValues), TypeNameHandling = TypeNameHandling.None)]
        protected Dictionary<string, object> _formValues;

        /// <summary>
        /// Renvoie l'Id de l'objet à qui lié cet objet ReserveBase
        /// </summary>
        /// <returns></returns>
        public abstract string GetParentId();

        /// <summary>
        /// Appelle la méthode associée à l'objet ReserveModelBase dans les ReserveResolvers et renvoie un objet T retourné par la méthode associée.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="resolver"></param>
        /// <returns></returns>
        /// <seealso cref="ReserveResolverExtension"/>
        /// <seealso cref="ComputeIcon(ReserveModelBase, bool)"/>
        public abstract T Accept<T>(IReserveResolver<T> resolver);

        /// <summary>
        /// Appelle la méthode associée à l'objet ReserveModelBase dans les ReserveResolversAsync et renvoie un objet T retourné par la méthode associée.
        /// Cet appel est différent de celui pour les résolvers normaux seulement pour les tâches exigeants un await, comme via un appel à la base de donnée avec l'await sur son résultat avant le return
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="resolver"></param>
        /// <returns></returns>
        /// <seealso cref="ReserveResolverAsyncExtension"/>
        public abstract Task<T> AcceptAsync<T>(IReserveResolverAsync<T> resolver);
        public abstract object Clone();
        /// <summary>Renvoie une copie de l'objet ReserveModelBase actuel.</summary>
        /// <returns></returns>
        public abstract ReserveModelBase Copy();

        /// <summary>Renvoie le site auquel est rattaché de l'objet</summary>
        /// <returns>L'objet parent de ReserveModelBase</returns>
        [JsonProperty(nameof(IdRoot))]
        [Column(nameof(IdRoot))]
        public string IdRoot { get; set; }

        /// <summary>Renvoie le site auquel est rattaché de l'objet</summary>
        /// <returns>L'objet parent de ReserveModelBase</returns>
        [JsonIgnore, Ignore]
        public SiteModel Root => LazySerialization.Get<SiteModel>(IdRoot);

        /// <summary>Numéro unique de l'objet</summary>
        /// <returns></returns>
        public int Number { get; set; }

        /// <summary>Suffixe de l'objet</summary>
        /// <returns></returns>
        public string Suffixe { get; set; }

        /// <summary>Etape de l'objet</summary>
        /// <returns></returns>
        public string Etape { get; set; }

        /// <summary>Renvoie le nom de l'étape de l'objet</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public virtual string EtapeValue => Etape;

        /// <summary>Titre de l'objet</summary>
        /// <returns></returns>
        public string Intitule { get; set; }

        /// <summary>Localisation de l'objet</summary>
        /// <returns></returns>
        public string Localisation { get; set; }

        /// <summary>Observations de l'objet</summary>
        /// <returns></returns>
        public string Observations { get; set; }

        /// <summary>Id du module des pièces jointes de l'objet</summary>
        /// <returns></returns>
        public virtual string ReserveModuleId { get; set; }

        /// <summary>Commentaire laissé par le sous-traitant de la réserve</summary>
        /// <returns></returns>
        [JsonProperty]
        public string SousTraitantCommentaire { get; set; }

        /// <summary>
        /// Dernière date d'édition de l'objet ReserveModelBase
        /// </summary>
        public DateTime LastEditionDate { get; set; }

        /// <seealso cref="FormValues"/>
        [JsonIgnore, Column(nameof(FormValuesBlob))]
        public string FormValuesBlob { get; set; }

        /// <summary>Dictionnaire des valeurs du formulaire</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public IDictionary<string, object> FormValues => _formValues;

        /// <summary>Etat de la réserve</summary>
        /// <returns></returns>
        [JsonProperty(nameof(State))]
        [Column(nameof(State))]
        public int _state { get; set; }

        /// <summary>Etat de la réserve</summary>
        /// <returns></returns>
        [JsonIgnore]
        [Ignore]
        public int State
        {
            // Reads go through GetState and may return a derived value, while writes always store
            // the raw value. Assigning State = State can therefore replace a -1 with the derived 1
            // and stop later derivation.
            get { return GetState(); }
            set { _state = value; }
        }

        /// <summary>
        /// Indique si le State actuel est affiché en interne mais est en fait purement un value
        /// </summary>
        [JsonIgnore, Ignore] public bool IsStateComputed => _state == -1 && PreviousReserve != null;

        /// <summary>Renvoie l'état de la réserve</summary>
        /// <returns>State de la réserve</returns>
        protected int GetState()
        {
            // A raw value of -1 together with a PreviousReserveId means the state is derived from
            // the previous reserve, which is loaded on every read. A -1 without a
            // PreviousReserveId is returned as -1.
            if (_state == -1 && !string.IsNullOrEmpty(PreviousReserveId))
            {
                return GetComputedState(PreviousReserve);
            }

            return _state;
        }

        /// <summary>
        /// Calcule le state actuel de l'objet en fonction du state de la réserve précédente pour pouvoir savoir si on doit renvoyer un -1 (a traiter) ou un state normal (Prise en compte)
        /// </summary>
        /// <param name="previousReserve"></param>
        /// <returns></returns>
        protected int GetComputedState(ReserveModelBase previousReserve)
        {
            // Only the raw _state of the previous reserve is read, so this never recurses up a
            // chain of linked reserves. With _state -1 and a previous _state of 3 or 4 the result
            // is 1. With a previous _state of 2, or no previous reserve found, the result stays
            // -1.
            if (_state == -1 && previousReserve != null && previousReserve._state.In(3, 4))
            {
                return 1;
            }

            return _state;
        }

        /// <summary>
        /// Renvoie l'état de la réserve en fonction de l'Id de la réserve précédente.
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetStateAsync()
        {
            // This must follow the same rule as GetState so the sync and async paths report the
            // same state.
            if (_state == -1 && !string.IsNullOrEmpty(PreviousReserveId))
            {
                return GetComputedState(await GetPreviousReserveAsync().NoSync());
            }
            
            return _state;
        }

        /// <summary>Id de la réserve de niveau précédent</summary>
        /// <returns></returns>
        public string PreviousReserveId { get; set; }

        /// <summary>Réserve de niveau précédent</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public ReserveModelBase PreviousReserve
        {
            // The lookup type depends on the concrete class. OPR reserves link to an OPR reserve,
            // and every other subclass is looked up as a ReserveGdcModel. A null id returns null
            // without a lookup, and a stored object of another type also gives null through the as
            // cast.
            get => PreviousReserveId == null
                ? null
                : ((LazySerialization.Get(PreviousReserveId, this is ReserveOprModel ? typeof(ReserveOprModel) : typeof(GrillesCotation.ReserveGdc.ReserveGdcModel)))) as
                ReserveModelBase;
            set { PreviousReserveId = value?.Id; }
        }

        /// <summary>Obtient l'objet réserve de niveau précédent</summary>
        /// <returns></returns>
        public async Task<ReserveModelBase> GetPreviousReserveAsync()
        {
            // Unlike the property getter, this does not check for a null id. GetStateAsync only
            // calls it after checking PreviousReserveId.
            return (await LazySerialization.GetAsync(PreviousReserveId, this is ReserveOprModel ? typeof(ReserveOprModel) : typeof(GrillesCotation.ReserveGdc.ReserveGdcModel)).NoSync()) as
                ReserveModelBase;
        }

        /// <summary>Id de l'entreprise liée à l'objet</summary>
        /// <returns></returns>
        public string EntrepriseId { get; set; }

        /// <summary>Nom de l'entreprise liée à l'objet</summary>
        /// <returns></returns>
        [JsonProperty("EntrepriseNom")]
        public string EntrepriseName { get; set; }

        /// <summary>L'entreprise liée à l'objet. Son setter modifie aussi l'Id et le Nom.</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public EntrepriseModel Entreprise
        {
            get => LazySerialization.Get<EntrepriseModel>(EntrepriseId);
            set
            {
                // Clearing sets the name to an empty string, not null. The id and name are always
                // updated together, so the name can be shown and compared without loading the
                // company.
                if (value == null)
                {
                    EntrepriseId = null;
                    EntrepriseName = string.Empty;
                }
                else
                {
                    EntrepriseId = value.Id;
                    EntrepriseName = value.Nom;
                }
            }
        }

        /// <summary>Id du lot lié à l'objet</summary>
        /// <returns></returns>
        public string LotId { get; set; }

        /// <summary>Nom du lot lié à l'objet</summary>
        /// <returns></returns>
        [JsonProperty("LotNom")]
        public string LotName { get; set; }

        /// <summary>Le lot lié à l'objet. Son setter modifie aussi l'Id et le Nom.</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public LotChantierModel Lot
        {
            get => LazySerialization.Get<LotChantierModel>(LotId);
            set
            {
                // This follows the same rule as Entreprise: null clears the id and sets the name
                // to an empty string.
                if (value == null)
                {
                    LotId = null;
                    LotName = string.Empty;
                }
                else
                {
                    LotId = value.Id;
                    LotName = value.Label;
                }
            }
        }

        /// <summary>Obtient l'objet lot à partir de LotId</summary>
        /// <returns></returns>
        public async Task<LotChantierModel> GetLotAsync()
        {
            return await LazySerialization.GetAsync<LotChantierModel>(LotId).NoSync();
        }

        /// <summary>Nom du role lié à l'objet ReserveModelBase</summary>
        /// <returns></returns>
        [JsonProperty("RoleNom")]
        public string RoleName { get; set; }

        /// <summary>Id du rôle lié à l'objet</summary>
        /// <returns></returns>
        public string RoleId { get; set; }

        /// <summary>Le rôle lié à l'objet. Son setter modifie aussi l'Id et le Nom.</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public RoleChantierModel Role
        {
            get => LazySerialization.Get<RoleChantierModel>(RoleId);
            set
            {
                // This follows the same rule as Entreprise: null clears the id and sets the name
                // to an empty string.
                if (value == null)
                {
                    RoleId = null;
                    RoleName = string.Empty;
                }
                else
                {
                    RoleId = value.Id;
                    RoleName = value.Label;
                }
            }
        }

        /// <summary>Obtient l'objet role à partir de RoleId</summary>
        /// <returns></returns>
        public async Task<RoleChantierModel> GetRoleAsync()
        {
            return await LazySerialization.GetAsync<RoleChantierModel>(RoleId).NoSync();
        }

        /// <summary>L'Id du lot ou du rôle lié</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public string TacheId => LotId ?? RoleId;

        /// <summary>L'objet lot ou rôle lié à la réserve</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public ITacheChantier Tache
        {
            // When both ids are set, the lot wins, the same as for TacheId, TacheNom and
            // GetTacheAsync.
            get => Lot ?? (ITacheChantier) Role;
            set
            {
                // This keeps at most one of Lot and Role set. Each case clears the other, and any
                // other ITacheChantier type throws ArgumentException.
                switch (value)
                {
                    case LotChantierModel lot:
                        Lot = lot;
                        Role = null;
                        break;
                    case RoleChantierModel role:
                        Role = role;
                        Lot = null;
                        break;
                    case null:
                        Role = null;
                        Lot = null;
                        break;
                    default:
                        throw new ArgumentException();
                }
            }
        }

        /// <summary>Le nom du lot ou du rôle</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public string TacheNom => LotId == null ? RoleName : LotName;

        /// <summary>
        /// Renvoie le Lot ou le Role des taches liées à l'objet en fonction de sa note fonction
        /// </summary>
        /// <returns></returns>
        public async Task<ITacheChantier> GetTacheAsync()
        {
            // The role is used only when LotId is null, matching TacheNom.
            return LotId == null ? (ITacheChantier)await GetRoleAsync() : await GetLotAsync();
        }

        /// <summary>
        /// Date d'échéance de la réserve ReserveModelBase
        /// </summary>
        public DateTime DateButoir { get; set; }

        /// <summary>
        /// Mode de date d'échéance de la réserve ReserveModelBase
        /// </summary>
        public DateButoirModes DateButoirMode { get; set; }

        /// <summary>Valeur de la date buttoir de l'objet</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public string DateButoirValue => DateButoirMode == DateButoirModes.Date ? DateButoir.ToString("d") : DateButoirMode.ValueToString();

        /// <summary>Utile pour les triages</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public string SortedDateButoir => DateButoirMode.GetStringToSort(DateButoir);

        /// <summary>Blob de l'historique des statuts</summary>
        /// <returns></returns>
        [JsonIgnore, Column(nameof(StateHistoryBlob)), DefaultValue("")]
        public string StateHistoryBlob { get; set; }

        /// <summary>Blob de la liste des modules attribués à l'objet</summary>
        /// <returns></returns>
        [JsonIgnore, Column(nameof(ModuleHistoryBlob)), DefaultValue("")]
        public string ModuleHistoryBlob { get; set; }

        /// <summary>Blob de l'historique des relances</summary>
        /// <returns></returns>
        [JsonIgnore, Column(nameof(RelanceHistoryBlob)), DefaultValue("")]
        public string RelanceHistoryBlob { get; set; }

        /// <summary>Blob de l'historique des maitres d'oeuvre</summary>
        /// <returns></returns>
        [JsonIgnore, Column(nameof(ApprovalHistoryBlob)), DefaultValue("")]
        public string ApprovalHistoryBlob { get; set; }

        /// <summary>Historique des statuts de l'objet</summary>
        /// <returns></returns>
        [JsonProperty(nameof(StateHistory)), Ignore]
        protected List<StateHistoryElement> _stateHistory { get; set; }

        /// <summary>Historique des modules liés à l'objet</summary>
        /// <returns></returns>
        [JsonProperty(nameof(ModuleHistory)), Ignore]
        protected List<ModuleHistoryElement> _moduleHistory { get; set; }

        /// <summary>Historique des relances menées sur l'objet</summary>
        /// <returns></returns>
        [JsonProperty("HistoRelance"), Ignore]
        protected List<KeyValuePair<DateTime, string>> _relanceHistory { get; set; }
        
        /// <summary>Historique des maitres d'oeuvre liés à l'objet</summary>
        /// <returns></returns>
        [JsonProperty(nameof(ApprovalHistory)), Ignore]
        protected List<ApprovalHistoryElement> _approvalHistory { get; set; }

        /// <summary>Historique des statuts de l'objet ordonnés par date</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public IEnumerable<StateHistoryElement> OrderedStateHistory => _stateHistory.OrderBy(sh => sh.Date);

        /// <summary>Historique des statuts de l'objet</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public List<StateHistoryElement> StateHistory => _stateHistory;

        /// <summary>Liste des modules liés à l'objet</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public List<ModuleHistoryElement> ModuleHistory => _moduleHistory;

        /// <summary>Historique des relances menées sur l'objet</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public List<KeyValuePair<DateTime, string>> RelanceHistory => _relanceHistory;

        /// <summary>Historique des maitres d'oeuvre liés à l'objet</summary>
        /// <returns></returns>
        [JsonIgnore, Ignore]
        public List<ApprovalHistoryElement> ApprovalHistory => _approvalHistory;

        /// <summary>Blob des tâches émétrice</summary>
        /// <returns></returns>
        [JsonIgnore, Column(nameof(IssuerAssignationsBlob)), DefaultValue("[]")]
        public string IssuerAssignationsBlob { get; set; }

        /// <summary>Les tâches émétrices de l'objet</summary>
        /// <returns></returns>
        [JsonProperty, Ignore]
        public List<TacheEntreprise> IssuerAssignations { get; set; }

        /// <summary>Blob des tâches assignées</summary>
        /// <returns></returns>
        [JsonIgnore, Column(nameof(AssignationsBlob)), DefaultValue("[]")]
        public string AssignationsBlob { get; set; }

        /// <summary>Les tâches assignées de l'objet</summary>
        /// <returns></returns>
        [JsonProperty, Ignore]
        public List<TacheEntreprise> Assignations { get; set; }

        /// <summary>Blob des approbations</summary>
        /// <returns></returns>
        [JsonIgnore, Column(nameof(ApprovalsBlob)), DefaultValue("[]")]
        public string ApprovalsBlob { get; set; }

        /// <summary>
        /// Les approbations de l'objet
        /// </summary>
        [JsonProperty, Ignore]
        public List<TacheEntreprise> Approvals { get; set; }

        /// <summary>
        /// Statut de l'émétreur de la réserve lorsqu'elle a été créée
        /// </summary>
        public ApplicationStatus? IssuerStatus { get; set; }

        /// <summary>
        /// Type de l'émétreur de la réserve lorsqu'elle a été créée.
        /// </summary>
        public ContactStatus? IssuerType { get; set; }


        /// <summary>
        /// Initialise une nouvelle instance de la classe ReserveModelBase
        /// </summary>
        public ReserveModelBase()
        {
            // This constructor is used when rows or JSON are read back. The collections stay unset
            // here and are filled by Initialize or OnDeserialized.
            State = 1;

            DateButoirMode = DateButoirModes.Date;
            // The default due date is 15 days after today's local midnight, kept as a UTC value.
            DateButoir = DateTools.LocalTodayAtMidnightUtc().AddDays(15);
            Suffixe = "*";
        }

        /// <summary>Initialise une nouvelle instance de la classe ReserveModelBase</summary>
        /// <param name="idRoot">Id du site</param>
        /// <param name="id">Id de l'objet</param>
        /// <param name="number">Numéro de l'objet</param>
        /// <param name="reserveModuleId">Id du module de l'objet</param>
        /// <param name="issuerAssignations">Les tâches émétrices de l'objet</param>
        /// <param name="from">Veut-on récupérer les infos depuis un modèle ?</param>
        public ReserveModelBase(string idRoot, string id, int number, string reserveModuleId, IEnumerable<TacheEntreprise> issuerAssignations, ReserveModelBase from = null)
            : base(id)
        {
            IdRoot = idRoot;
            Number = number;
            Suffixe = "*";
            Photos = new List<PieceJointe>();

            State = 1;

            DateButoirMode = DateButoirModes.Date;
            DateButoir = DateTools.LocalTodayAtMidnightUtc().AddDays(15);

            ReserveModuleId = reserveModuleId;

            _formValues = new Dictionary<string, object>();

            _stateHistory = new List<StateHistoryElement>();
            _moduleHistory = new List<ModuleHistoryElement>();
            _relanceHistory = new List<KeyValuePair<DateTime, string>>();
            _approvalHistory = new List<ApprovalHistoryElement>();
            // The issuer tasks are copied into a new list, so later changes to the caller's
            // sequence do not affect this object. A null argument throws.
            IssuerAssignations = new List<TacheEntreprise>(issuerAssignations);
            Assignations = new List<TacheEntreprise>();
            Approvals = new List<TacheEntreprise>();

            // This records the profile of the user creating the object, not of later editors.
            IssuerStatus = Session.GetCurrentUserProfil();
            
            // Values are carried over only when the source was last edited on today's date,
            // compared by date part against DateTime.Today.
            if (from != null && from.LastEditionDate.Date == DateTime.Today)
            {
                // Si on business un modèle alors qu'on a déjà autobisniss on fait remonter certaines infos du précèdent modèle pour éviter à l'utilisateur de les re saisir
                DateButoir = from.DateButoir;
                DateButoirMode = from.DateButoirMode;
                Etape = from.Etape;
                Localisation = from.Localisation;
            }
        }

        /// <summary>
        /// Méthode appelée par Json lors de la serialisation ou la déserialization de l'objet ReserveModelBase
        /// </summary>
        /// <param name="c"></param>
        /// <remarks>Si LastEditionDate vaut default on met sa valeur a DateRevision car besoin de LastEditionDate pour par exemple ServiceApi.V1.ProvideAsync</remarks>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext c)
        {
            // Older data without LastEditionDate falls back to DateRevision, so LastEditionDate is
            // always set after reading.
            this.LastEditionDate = this.LastEditionDate == default(DateTime) ? this.DateRevision : this.LastEditionDate;
            this._formValues = this._formValues ?? new Dictionary<string, object>();
            this._stateHistory = this._stateHistory ?? new List<StateHistoryElement>();
            // As in Initialize, a missing module history starts with an element for the current
            // module, while the other lists start empty.
            this._moduleHistory = this._moduleHistory ?? new List<ModuleHistoryElement>() { new ModuleHistoryElement(this.ReserveModuleId) };
            this._relanceHistory = this._relanceHistory ?? new List<KeyValuePair<DateTime, string>>();
            this._approvalHistory = this._approvalHistory ?? new List<ApprovalHistoryElement>();
            // Empty lists here let Clear, Select and CheckEquality run on these members without
            // null checks.
            this.IssuerAssignations = this.IssuerAssignations ?? new List<TacheEntreprise>();
            this.Assignations = this.Assignations ?? new List<TacheEntreprise>();
            this.Approvals = this.Approvals ?? new List<TacheEntreprise>();
        }

        /// <summary>Renvoie la liste des tâches émétrices à laquelle l'utilisateur courant est assigné</summary>
        /// <param name="site"></param>
        /// <returns></returns>
        public static async Task<List<TacheEntreprise>> GetIssuerAssignationsAsync(SiteModel site)
        {
            var issuerAssignations = new List<TacheEntreprise>();
            var currentUser = Session.CurrentUser;
            if (!await currentUser.IsSupervisor(site))
            {
                // Supervisors get an empty list. Other users get the tasks assigned to them on
                // this site.
                issuerAssignations.AddRange((await site.GetAdvancedAssignationsAsync()).GetUserTachesEntreprises(currentUser.UserKey));
            }

            return issuerAssignations;
        }

        /// <summary>
        /// On tente de nettoyer les valeurs au changement de l'entreprise
        /// </summary>
        /// <remarks>les tâches émetrices sont update en background, si on est un utilisateur, on vide le contenu ce ces propriétés</remarks>
        /// <param name="isUserSupervisor"></param>
        /// <param name="assignations"></param>
        public void OnTacheEntrepriseChanged(bool isUserSupervisor, AdvancedAssignations assignations)
        {
            // Assignations and approvals are cleared only for supervisors or for users who share
            // an issuer task with this reserve. Otherwise they are left as they are.
            if (isUserSupervisor || IssuerAssignations.Intersect(assignations.GetUserTachesEntreprises(Session.CurrentUser.UserKey)).Any())
            {
                Assignations.Clear();
                Approvals.Clear();
            }
        }

        /// <summary>
        /// The ancestor is the site given by IdRoot.
        /// </summary>
        public string GetAncestorId() => IdRoot;
        /// <summary>Rajoute les 2 premiers éléments dans les historiques des modules et des états.</summary>
        public void AddFirstHistoElements()
        {
            // One timestamp is shared so the first state and module entries carry the same date.
            var now = DateTime.UtcNow;
            StateHistory.Add(new StateHistoryElement(Session.CurrentUser.UserKey, now, State, null));
            ModuleHistory.Add(new ModuleHistoryElement(Session.CurrentUser.UserKey, now, ReserveModuleId));
        }

        /// <summary>Renseigne l'historique des modules de l'objet</summary>
        /// <returns></returns>
        public void UpdateModuleHistory()
        {
            ModuleHistory.Add(new ModuleHistoryElement(Session.CurrentUser.UserKey, DateTime.UtcNow, ReserveModuleId));
        }

        /// <summary>Renvoie l'objet contenant tous les commentaires de l'objet courant.</summary>
        /// <returns>Contient tous les commentaires de l'objet courant</returns>
        public async Task<ReserveComments> GetReserveCommentsAsync()
        {
            // Comments live in a separate object stored under the prefix plus this Id.
            return await LazySerialization.GetAsync<ReserveComments>(ReserveComments.Prefix + Id);
        }

        /// <summary>
        /// Renvoie l'objet Appointments associé à l'objet ReserveModelBase courant
        /// </summary>
        /// <returns>l'objet Appointments associé à l'objet ReserveModelBase courant</returns>
        public async Task<Appointments> GetReserveAppointmentsAsync()
        {
            return await LazySerialization.GetAsync<Appointments>(Appointments.Prefix + Id);
        }
        /// <summary>
        /// Renvoie l'objet Appointments associé à l'objet ReserveModelBase courant
        /// </summary>
        /// <returns>l'objet Appointments associé à l'objet ReserveModelBase courant</returns>
        public Appointments GetReserveAppointments()
        {
            return LazySerialization.Get<Appointments>(Appointments.Prefix + Id);
        }

        /// <summary>Sérialise les différentes propriétés sous forme de blob avant l'enregistrement de l'objet en base.</summary>
        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();

            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            // With automatic type names, object values in the form dictionary and history elements
            // can keep their runtime type in the blob.
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;

            // The blobs must be refreshed before the row is written, because the lists themselves
            // are not SQLite columns. Changes made after this call are not stored.
            FormValuesBlob = await serializer.SerializeAsync(_formValues, customSerializerSettings).NoSync();

            StateHistoryBlob = await serializer.SerializeAsync(_stateHistory, customSerializerSettings).NoSync();
            ModuleHistoryBlob = await serializer.SerializeAsync(_moduleHistory, customSerializerSettings).NoSync();
            RelanceHistoryBlob = await serializer.SerializeAsync(_relanceHistory, customSerializerSettings).NoSync();
            ApprovalHistoryBlob = await serializer.SerializeAsync(_approvalHistory, customSerializerSettings).NoSync();

            IssuerAssignationsBlob = await serializer.SerializeAsync(IssuerAssignations, customSerializerSettings).NoSync();
            AssignationsBlob = await serializer.SerializeAsync(Assignations, customSerializerSettings).NoSync();
            ApprovalsBlob = await serializer.SerializeAsync(Approvals, customSerializerSettings).NoSync();
        }

        /// <summary>Désérialise les blobs que l'on vient de lire</summary>
        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();

            // A null or absent blob gives an empty collection, so later code can use these members
            // without null checks.
            _formValues = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, object>>(FormValuesBlob, serializer.SerializerSettings).NoSync() ?? new Dictionary<string, object>();

            _stateHistory = await serializer.DeserializeFromInternalObjectAsync<List<StateHistoryElement>>(StateHistoryBlob).NoSync() ?? new List<StateHistoryElement>();
            // A missing module history is seeded with one element for the current ReserveModuleId
            // rather than left empty, the same as in OnDeserialized.
            _moduleHistory = await serializer.DeserializeFromInternalObjectAsync<List<ModuleHistoryElement>>(ModuleHistoryBlob).NoSync() ?? new List<ModuleHistoryElement> {new ModuleHistoryElement(ReserveModuleId)};
            _relanceHistory = await serializer.DeserializeFromInternalObjectAsync<List<KeyValuePair<DateTime, string>>>(RelanceHistoryBlob).NoSync() ?? new List<KeyValuePair<DateTime, string>>();
            _approvalHistory = await serializer.DeserializeFromInternalObjectAsync<List<ApprovalHistoryElement>>(ApprovalHistoryBlob).NoSync() ?? new List<ApprovalHistoryElement>();

            IssuerAssignations = await serializer.DeserializeFromInternalObjectAsync<List<TacheEntreprise>>(IssuerAssignationsBlob).NoSync() ?? new List<TacheEntreprise>();
            Assignations = await serializer.DeserializeFromInternalObjectAsync<List<TacheEntreprise>>(AssignationsBlob).NoSync() ?? new List<TacheEntreprise>();
            Approvals = await serializer.DeserializeFromInternalObjectAsync<List<TacheEntreprise>>(ApprovalsBlob).NoSync() ?? new List<TacheEntreprise>();
        }

        /// <summary>Appelle Object.Save().</summary>
        public override async Task Save()
        {
            // Blobs are rebuilt even when CanSave refuses the save. LastEditionDate is stamped in
            // UTC only when the save goes ahead.
            await BeforeSaving(SerializerProvider.GetSerializer()).NoSync();
            if (await GenericSaver.CanSave(this).NoSync())
            {
                LastEditionDate = DateTime.UtcNow;
                await base.Save().NoSync();
            }
        }

        /// <summary>Retourne l'objet parent de la réserve courante.</summary>
        /// <returns>L'objet parent de la réserve courante.</returns>
        public PartBaseModel GetParentProject()
        {
            // OPR reserves hang under a PlanModel, and the other subclasses under a BienModel.
            return (LazySerialization.Get(GetParentId(), this is ReserveOprModel ? typeof(PlanModel) : typeof(BienModel)))
                as PartBaseModel;
        }

        /// <summary>Retourne l'objet parent de la réserve courante.</summary>
        /// <returns>L'objet parent de la réserve courante.</returns>
        public async Task<PartBaseModel> GetParentProjectAsync()
        {
            return (await LazySerialization.GetAsync(GetParentId(), this is ReserveOprModel ? typeof(PlanModel) : typeof(BienModel)).NoSync())
                    as PartBaseModel;
        }

        /// <summary>Renvoie l'objet de niveau racine, c'est à dire le site.</summary>
        /// <returns>Le site courant</returns>
        public Task<SiteModel> GetRootAsync()
        {
            return LazySerialization.GetAsync<SiteModel>(IdRoot);
        }


        /// <summary>Initialise les valeurs de l'objet courant à partir d'une réserve précédente avec le niveau directement supérieur au sien.</summary>
        /// <param name="previousReserve">La réserve précédente.</param>
        public virtual async Task InitFromPrevious(ReserveModelBase previousReserve)
        {
            // -1 makes the state derive from previousReserve. It shows as 1 while that reserve is
            // in state 3 or 4, and as -1 otherwise.
            State = -1;
            PreviousReserveId = previousReserve.Id;
            Localisation = previousReserve.Localisation;
            Etape = previousReserve.Etape;
            ReserveModuleId = previousReserve.ReserveModuleId;

            // Photo files are fetched and recreated for this object after the text fields are
            // copied. Photos that cannot be fetched are skipped.
            await ClonePhotos(previousReserve).NoSync();
        }

        /// <summary>Retourne un boolean qui vérifie si le contenu des deux Dictionnaries sont identiques.</summary>
        /// <returns>Un boolean comme valeur de retour qui indique si les deux Dictionaries évaluées sont identiques.</returns>
        /// <param name="newValues">Le premier dictionary à comparer aux valeurs.</param>
        /// <param name="initialValues">Le second dictionary à comparer aux valeurs</param>
        protected static bool CheckFormValuesEquality(Dictionary<string, object> newValues, Dictionary<string, object> initialValues, IFormTemplate reserveFormTemplate)
        {
            var fieldList = reserveFormTemplate.EnabledFields;
            // Only keys of newValues whose field is enabled in the template are checked. Keys
            // present only in initialValues are never looked at.
            foreach (var newValue in newValues.Where(val => fieldList.Any(f => string.Equals(f.Id, val.Key))))
            {
                var keyIsPresent = initialValues.TryGetValue(newValue.Key, out var oldValue);

                // A key missing from initialValues counts as unchanged when the new value is null,
                // an empty string, an empty string list, or the priority field holding the Average
                // value. For example, new {"X": ""} against initial {} is equal, but new {"X":
                // "a"} against {} is not.
                if (!keyIsPresent && (newValue.Value == null || newValue.Value.Equals(null) || newValue.Value as string == string.Empty ||
                                      (newValue.Key == "PriorityFieldId" && newValue.Value as string == ReservePriority.Average.ToString()) || 
                                      newValue.Value is List<string> list && list.Count == 0))
                    continue;

                // Non-list values use Equals on boxed objects, which is type-sensitive: an int 1
                // and a long 1 count as different. String lists must match element by element in
                // the same order. A null new value against a non-null old one is a change.
                if (newValue.Value != null && !newValue.Value.GetType().Equals(typeof(List<string>)) && !newValue.Value.Equals(oldValue) 
                    || newValue.Value is List<string> newList && (!keyIsPresent || oldValue is List<string> oldList && !newList.SequenceEqual(oldList)) || newValue.Value == null && oldValue != null)
                    return false;
            }

            return true;
        }

        /// <summary>Méthode copie la valeur de chaque propriété de l'objet ReserveModelBase passé en paramètre vers l'instance courante de ReserveModelBase.</summary>
        /// <seealso cref="ReserveModelBase">ReserveModelBase</seealso>
        public virtual void Clone(ReserveModelBase src)
        {
            // Unlike Copy, this also takes Id and Revision, so the result stands for the same
            // stored object.
            Id = src.Id;
            Revision = src.Revision;
            IdRoot = src.IdRoot;
            Etape = src.Etape;
            Number = src.Number;
            Suffixe = src.Suffixe;
            Intitule = src.Intitule;
            Localisation = src.Localisation;
            EntrepriseId = src.EntrepriseId;
            EntrepriseName = src.EntrepriseName;
            LotId = src.LotId;
            LotName = src.LotName;
            RoleId = src.RoleId;
            RoleName = src.RoleName;
            DateButoir = src.DateButoir;
            DateButoirMode = src.DateButoirMode;
            Observations = src.Observations;
            // This stores the resolved value of src, not its raw _state. The check below corrects
            // the derived case.
            State = src.State;
            PreviousReserveId = src.PreviousReserveId;
            ReserveModuleId = src.ReserveModuleId;
            // Photo entries are cloned one by one. Files are not fetched here, unlike in
            // ClonePhotos.
            Photos = src.Photos.Select(pj => pj.Clone()).ToList();
            Attachments = src.Attachments.Clone();
            SousTraitantCommentaire = src.SousTraitantCommentaire;
            
            
            _formValues = src._formValues.CloneDictionnary();
            
            _moduleHistory = src._moduleHistory.Select(mh => mh.Clone()).ToList();
            _stateHistory = src._stateHistory.Select(sh => sh.Clone()).ToList();
            _approvalHistory = src._approvalHistory.Select(ah => ah.Clone()).ToList();
            // KeyValuePair is a value type, so rebuilding the list is enough to make it
            // independent.
            _relanceHistory = src._relanceHistory.Select(kvp => new KeyValuePair<DateTime, string>(kvp.Key, kvp.Value)).ToList();

            IssuerAssignations = src.IssuerAssignations.Select(tache => tache.Clone()).ToList();
            Assignations = src.Assignations.Select(tache => tache.Clone()).ToList();
            Approvals = src.Approvals.Select(tache => tache.Clone()).ToList();

            // src.State above copied the derived value, for example 1 when the previous reserve is
            // in state 3. Putting -1 back keeps the clone deriving its state from the same
            // previous reserve instead of freezing that value.
            if (src.IsStateComputed)
            {
                State = -1;
            }
        }

        /// <summary>
        /// Clone les photos de l'objet en paramètre dans l'objet courant. Recréé les fichiers sur le mobile.
        /// </summary>
        /// <param name="src">L'objet ReserveModelBase à cloner</param>
        public async Task ClonePhotos(ReserveModelBase src)
        {
            foreach (var photo in src.Photos)
            {
                // Files are read through the key and URI of the source, and the copies are stored
                // under this object's attachment key.
                var resourceFile = await ResourceBringerService.Instance.BringResourceFileAsync(src.GetAttachmentKey(photo.FileName), src.GetAttachmentWebServiceRelativeURI(photo.FileName),
                    ResourceOutputFormat.ORIGINAL, BringResourceErrorHandling.Nothing).NoSync();

                if (!resourceFile.ResourceAvailable)
                {
                    continue;
                }

                using (var st = new FileStream(resourceFile.ResourcePath, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    var pjClone = await PieceJointe.Create(st, photo.FileName, GetAttachmentKey(photo.FileName)).NoSync();
                    AddPieceJointe(pjClone);
                }
            }
        }

        /// <summary>Copie les données d'un modèle dans l'objet courant.</summary>
        /// <seealso cref="ICopyable{ReserveModelBase}">ReserveModelBase</seealso>
        public virtual void Copy(ReserveModelBase model)
        {
            // A null model leaves the object unchanged. Identity, histories, assignations, photos
            // and PreviousReserveId are never copied.
            if (model != null)
            {
                // The resolved state of the model is stored, so a derived state becomes fixed
                // here.
                State = model.State;
                Etape = model.Etape;
                Intitule = model.Intitule;
                Localisation = model.Localisation;
                // These go through the property setters, which reload each object from the stored
                // id. If a lookup returns null, the id is cleared and the name is set to empty.
                // Lot and Role are set one after the other, not through Tache, so both can be
                // copied.
                Entreprise = model.Entreprise;
                Lot = model.Lot;
                Role = model.Role;
                DateButoir = model.DateButoir;
                DateButoirMode = model.DateButoirMode;
                Observations = model.Observations;
                _formValues = model._formValues.CloneDictionnary();
            }
        }

        /// <summary>Méthode vérifiant qu'un ReserveModelBase passé en paramètre est en tout point égal à l'instance courante de ReserveModelBase.</summary>
        /// <param name="rmb">L'instance de ReserveModelBase à comparer au ReserveModelBase courant</param>
        /// <returns>Compare les propriétés de l'objet ReserveModelBase passé en paramètre à l'instance courante de ReserveModelBase.</returns>
        /// <seealso cref="ReserveModelBase">ReserveModelBase</seealso>
        public virtual bool CheckEquality(ReserveModelBase rmb)
        {
            // Only names are compared, not ids. Role is not compared at all, photos only by count,
            // and the due date only by day when the mode is Date. Assignations are not part of
            // this overload.
            return State == rmb.State
                && Etape.CheckStringsEquality(rmb.Etape)
                && Localisation.CheckStringsEquality(rmb.Localisation)
                && LotName.CheckStringsEquality(rmb.LotName)
                && EntrepriseName.CheckStringsEquality(rmb.EntrepriseName)
                && Intitule.CheckStringsEquality(rmb.Intitule)
                && Observations.CheckStringsEquality(rmb.Observations)
                && SousTraitantCommentaire.CheckStringsEquality(rmb.SousTraitantCommentaire)
                && Photos.Count() == rmb.Photos.Count()
                && DateButoirMode == rmb.DateButoirMode && (DateButoirMode != DateButoirModes.Date || DateButoir.Date == rmb.DateButoir.Date)
                && PreviousReserveId.CheckStringsEquality(rmb.PreviousReserveId)
                && _formValues.CheckDictionnaryEquality(rmb._formValues);
        }

        /// <summary>Méthode vérifiant qu'un ReserveModelBase passé en paramètre est en tout point égal à l'instance courante de ReserveModelBase.</summary>
        /// <param name="rmb">L'instance de ReserveModelBase à comparer au ReserveModelBase courant</param>
        /// <returns>Compare les propriétés de l'objet ReserveModelBase passé en paramètre à l'instance courante de ReserveModelBase.</returns>
        /// <seealso cref="ReserveModelBase">ReserveModelBase</seealso>
        public virtual bool CheckEquality(ReserveModelBase rmb, IFormTemplate reserveFormTemplate)
        {
            var fieldList = reserveFormTemplate.EnabledFields;
            // A field is compared only when the template enables it. State, subcontractor comment,
            // previous reserve, photo count and the three assignment lists are always compared.
            return State == rmb.State &&
                   (!fieldList.Any(f => string.Equals(f.Id, "EtapeFieldId")) ||
                    Etape.CheckStringsEquality(rmb.Etape)) &&
                   (!fieldList.Any(f => string.Equals(f.Id, "LocalisationFieldId")) ||
                    Localisation.CheckStringsEquality(rmb.Localisation))
                   &&
                   (!fieldList.Any(f => string.Equals(f.Id, "LotFieldId")) ||
                    LotName.CheckStringsEquality(rmb.LotName))
                   &&
                   (!fieldList.Any(f => string.Equals(f.Id, "EntrepriseFieldId")) ||
                    EntrepriseName.CheckStringsEquality(rmb.EntrepriseName))
                   &&
                   (!fieldList.Any(f => string.Equals(f.Id, "IntituleFieldId")) ||
                    Intitule.CheckStringsEquality(rmb.Intitule))
                   &&
                   (!fieldList.Any(f => string.Equals(f.Id, "ObservationFieldId")) ||
                    Observations.CheckStringsEquality(rmb.Observations))
                   && SousTraitantCommentaire.CheckStringsEquality(rmb.SousTraitantCommentaire) &&
                   (!fieldList.Any(f => string.Equals(f.Id, "DateButoirFieldId"))
                    || DateButoirMode == rmb.DateButoirMode)
                   &&
                   (!fieldList.Any(f => string.Equals(f.Id, "DateButoirFieldId") &&
                                        DateButoirMode == DateButoirModes.Date) || DateButoir.Date == rmb.DateButoir.Date)
                   && PreviousReserveId.CheckStringsEquality(rmb.PreviousReserveId)
                   && Photos.Count() == rmb.Photos.Count()
                   && CheckFormValuesEquality(_formValues, rmb._formValues, reserveFormTemplate)
                   && Assignations.CheckEquality(rmb.Assignations)
                   && IssuerAssignations.CheckEquality(rmb.IssuerAssignations)
                   && Approvals.CheckEquality(rmb.Approvals);
        }

        /// <summary>Méthode renvoyant la liste des propriétés ignorées d'un ReserveModelBase lors des opérations de comparaisons.</summary>
        /// <returns>La liste des propriétés ignorées lors des comparaisons.</returns>
        /// <seealso cref="ReserveModelBase">ReserveModelBase</seealso>
        /// <seealso cref="ICommitPropertyFilter">ICommitPropertyFilter</seealso>
        public virtual IEnumerable<string> GetIgnoredProperties()
        {
            var ret = new List<string>();


            // Photos are left out of commit comparisons.
            ret.Add(Tools.GetPropertyName(() => this.Photos));

            return ret;
        }

        /// <summary>Analyse l'objet ReserveModelBase et renvoie son adresse relative.</summary>
        /// <returns>L'adresse relative de l'objet métier ReserveModelBase dans le Web Service.</returns>
        /// <seealso cref="ReserveModelBase">ReserveModelBase</seealso>
        /// <seealso cref="IWebServiceLinkProvider">IWebServiceLinkProvider</seealso>
        public override string GetWebServiceRelativeURI()
        {
            // Every subclass shares this relative address unless it overrides it.
            return @"/nonconformites/";
        }
    }
}
