/*
 * Holds one plan's record: reception and delivery dates, the legal entity, the property, owners,
 * tenants and managers, handed-over items, meter numbers and payment. It is stored as a database
 * row and also serialized to JSON. Lists and nested objects are marked [Ignore] for the table and
 * live instead in string blob columns. BeforeSaving fills those blobs through an ISerializer, and
 * Initialize reads them back, putting empty instances in place of nulls. GetAllContacts and
 * GetRestrictedContacts group the clients by ContactStatus. The matching PlanInfosChanges document
 * is looked up under PlanInfosChanges.Prefix plus IdParent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Site.Clients;
using BatMobile;
using BatMobile.Database;
using BatMobile.Site;
using BatMobile.Site.Obvobex.Bien;
using BatMobile.Site.Obvobex.ElementRemis;
using BatMobile.Site.Obvobex.Livraison;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Site.Obvobex.Vente;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.SDK.Serialization;
using BatMobile.Utils;
using SQLite;
using System.ComponentModel;

namespace BatMobile.Site.Decoupage.Model.Infos
{
    /// <summary>
    /// A site document that reports IdRoot as its ancestor through IAncestorChild. Scalar
    /// properties map to their own columns, and structured members go through the blob columns.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class PlanInfos : DocumentBase, IAncestorChild
    {
        /// <summary>
        /// The interpolation of nameof makes this the literal class name, "PlanInfos".
        /// </summary>
        public static readonly string Prefix = $"{nameof(PlanInfos)}";

        /// <summary>
        /// Returned by GetAncestorId and passed to LazySerialization when a PlanInfosChanges
        /// document is created.
        /// </summary>
        [JsonProperty]
        [Column(nameof(IdRoot))]
        public string IdRoot { get; set; }

        /// <summary>
        /// Appended to PlanInfosChanges.Prefix to form the key of this plan's changes document, so
        /// every PlanInfos with the same IdParent shares one changes document.
        /// </summary>
        [JsonProperty]
        [Column(nameof(IdParent))]
        public string IdParent { get; set; }

        public DateTime? DateReception { get; set; }
        public DateModes DateReceptionMode { get; set; }
        public bool IsReceived { get; set; }

        /// <summary>
        /// Bound to the JSON name DateAPreciser instead of the property name. In this class it is
        /// only copied by Clone.
        /// </summary>
        [JsonProperty("DateAPreciser")]
        public bool ObsoleteDateAPreciser { get; set; }

        public DateTime? DateLivraison { get; set; }
        public DateModes DateLivraisonMode { get; set; }
        public bool IsDelivered { get; set; }
        public bool IsSCCM { get; set; }

        public Entity Entity { get; set; }
        public string EntityString { get; set; }

        public string RaisonSocial { get; set; }
        public string SiegeSocial { get; set; }
        public string Capital { get; set; }
        public string Siret { get; set; }
        public DateTime? DateActeDeVente { get; set; }
        public string Notaire { get; set; }
        public string AdresseActeDeVente { get; set; }

        public BienEnum BienType { get; set; }
        public string BienString { get; set; }
        /// <summary>
        /// Serialized under the JSON name ApartmentNumber, whatever BienType is.
        /// </summary>
        [JsonProperty("ApartmentNumber")]
        public string BienNumber { get; set; }

        [JsonProperty("GarageNumber")]
        public string ObsoleteGarageNumber { get; set; }

        [JsonProperty("ParkingNumber")]
        public string ObsoleteParkingNumber { get; set; }

        /// <summary>
        /// The database form of AdditionalNumeros, written by BeforeSaving and parsed by
        /// Initialize. It is left out of JSON because the list itself is serialized there.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(AdditionalNumerosBlob))]
        public string AdditionalNumerosBlob { get; set; }

        /// <summary>
        /// Not a table column, so it survives a database round trip only through
        /// AdditionalNumerosBlob. OnDeserialized does not replace a null value here, unlike the
        /// other lists.
        /// </summary>
        [JsonProperty("AdditionalNumeros")]
        [Ignore]
        public List<Numero> AdditionalNumeros { get; set; }

        [JsonIgnore]
        [Column("ObsoleteProprietaireBlob")]
        public string ObsoleteProprietaireBlob { get; set; }

        [JsonIgnore]
        [Column(nameof(AdditionalProprietairesBlob))]
        public string AdditionalProprietairesBlob { get; set; }

        [JsonProperty("Proprietaire")]
        [Ignore]
        public Client ObsoleteProprietaire { get; set; }

        /// <summary>
        /// Derived from TypeResidence. Setting true switches TypeResidence to Location. Setting
        /// false does nothing, so a Location plan stays Location until TypeResidence is assigned
        /// directly.
        /// </summary>
        [JsonIgnore]
        public bool IsLocation
        {
            get => TypeResidence == TypeResidence.Location;
            set
            {
                if (value) { TypeResidence = TypeResidence.Location; }
            }
        }

        [JsonProperty("AdditionalProprietaires")]
        [Ignore]
        public List<Client> AdditionalProprietaires { get; set; }

        [JsonIgnore]
        [Column("ObsoleteLocataireBlob")]
        public string ObsoleteLocataireBlob { get; set; }

        [JsonProperty("Locataire")]
        [Ignore]
        public Client ObsoleteLocataire { get; set; }

        [JsonIgnore]
        [Column(nameof(AdditionalLocatairesBlob))]
        public string AdditionalLocatairesBlob { get; set; }

        [JsonProperty("AdditionalLocataires")]
        [Ignore]
        public List<Client> AdditionalLocataires { get; set; }

        [JsonIgnore]
        [Column(nameof(AdditionalGestionnairesBiensBlob))]
        public string AdditionalGestionnairesBiensBlob { get; set; }

        [JsonProperty("AdditionalGestionnairesBiens")]
        [Ignore]
        public List<Gestionnaire> AdditionalGestionnairesBiens { get; set; }

        /// <summary>
        /// Carries a DefaultValue attribute of an empty JSON array, which is the same text
        /// Initialize would parse into an empty list.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(AdditionalElementRemisBlob))]
        [DefaultValue("[]")]
        public string AdditionalElementRemisBlob { get; set; }

        /// <summary>
        /// This and the other Obsolete key and reference strings are only copied by Clone here. The
        /// constructor records handed-over items in AdditionalElementRemis instead.
        /// </summary>
        [JsonProperty("DoorKeys")]
        public string ObsoleteDoorKeys { get; set; }

        [JsonProperty("DoorKeysRef")]
        public string ObsoleteDoorKeysRef { get; set; }

        [JsonProperty("LetterBoxKeys")]
        public string ObsoleteLetterBoxKeys { get; set; }

        [JsonProperty("LetterBoxKeysRef")]
        public string ObsoleteLetterBoxKeysRef { get; set; }

        [JsonProperty("Badge")]
        public string ObsoleteBadge { get; set; }

        [JsonProperty("BadgeRef")]
        public string ObsoleteBadgeRef { get; set; }

        [JsonProperty("GarageKeys")]
        public string ObsoleteGarageKeys { get; set; }

        [JsonProperty("GarageKeysRef")]
        public string ObsoleteGarageKeysRef { get; set; }

        [JsonProperty("RemoteControl")]
        public string ObsoleteRemoteControl { get; set; }

        [JsonProperty("RemoteControlRef")]
        public string ObsoleteRemoteControlRef { get; set; }

        /// <summary>
        /// Set to true by the id-based constructor.
        /// </summary>
        public bool IsProprietaireDestinataire { get; set; }
        public string Destinataire { get; set; }
        /// <summary>
        /// Goes into JSON directly and into the database through AdditionalElementRemisBlob.
        /// </summary>
        [JsonProperty, Ignore]
        public List<ElementRemis> AdditionalElementRemis { get; set; }

        public string PdlEdf { get; set; }
        public string NumEau { get; set; }
        public string PceGaz { get; set; }
        public string EcsNumber { get; set; }
        public string ElectricityMeter { get; set; }
        public string GazMeter { get; set; }
        public string WaterMeter { get; set; }
        public string EcsMeter { get; set; }

        public string Banque { get; set; }
        public string MontantTotal { get; set; }
        public string Montant { get; set; }
        public ModePaiement ModePaiement { get; set; }
        public string ModePaiementString { get; set; }
        public string ObservationsPaiement { get; set; }
        /// <summary>
        /// The database form of AppelFondsFinal, filled by BeforeSaving and read back by
        /// Initialize.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(AppelFondsFinalBlob))]
        public string AppelFondsFinalBlob { get; set; }

        [JsonProperty,Ignore]
        public PieceJointe AppelFondsFinal { get; set; }

        /// <summary>
        /// The column name is written as a literal that equals the property name.
        /// </summary>
        [JsonIgnore]
        [Column("AdditionalInfoComplementairesBlob")]
        [DefaultValue("[]")]
        public string AdditionalInfoComplementairesBlob { get; set; }

        public bool IsAssisted { get; set; }
        public string AssistantName { get; set; }
        public string AssistantFonction { get; set; }

        public bool OwnerEmailReceptionAgreement { get; set; }
        public bool IsRepresented { get; set; }
        public string RepresentantName { get; set; }
        public string RepresentantFonction { get; set; }
        [JsonProperty,Ignore]
        public List<InfoComplementaire> AdditionalInfoComplementaires { get; set; }

        /// <summary>
        /// Decides which branch GetRestrictedContacts takes and backs IsLocation. The id-based
        /// constructor starts it at ResidencePrincipale.
        /// </summary>
        public TypeResidence TypeResidence { get; set; }

        /// <summary>
        /// Leaves every reference member null. Initialize or OnDeserialized must run before the
        /// contact methods, which call Any on the lists.
        /// </summary>
        public PlanInfos()
        {
        }

        /// <summary>
        /// Builds a new plan with empty strings, empty lists and an empty PieceJointe, so the
        /// contact methods and BeforeSaving can run at once. Id is passed on to the base document.
        /// </summary>
        public PlanInfos(string idRoot, string idParent, string id) : base(id)
        {
            IdRoot = idRoot;
            IdParent = idParent;

            IsSCCM = false;

            RaisonSocial = string.Empty;
            SiegeSocial = string.Empty;
            Capital = string.Empty;
            Siret = string.Empty;
            DateActeDeVente = null;
            Notaire = string.Empty;
            AdresseActeDeVente = string.Empty;

            BienNumber = string.Empty;
            AdditionalNumeros = new List<Numero>();

            AdditionalProprietaires = new List<Client>();

            AdditionalLocataires = new List<Client>();

            AdditionalGestionnairesBiens = new List<Gestionnaire>();

            TypeResidence = TypeResidence.ResidencePrincipale;

            PdlEdf = string.Empty;
            ElectricityMeter = string.Empty;
            NumEau = string.Empty;
            PceGaz = string.Empty;
            GazMeter = string.Empty;
            WaterMeter = string.Empty;
            EcsNumber = string.Empty;
            EcsMeter = string.Empty;

            Banque = string.Empty;
            MontantTotal = string.Empty;
            Montant = string.Empty;
            ObservationsPaiement = string.Empty;
            AppelFondsFinal = new PieceJointe();

            AdditionalElementRemis = new List<ElementRemis>();
            // Each item is inserted at index 0, so the last insert ends up first. The final order
            // is landingDoorKeys, letterBoxKeys, badges, garageKeys, remoteControl.
            AdditionalElementRemis.Insert(0, new ElementRemis
            {
                Intitule = Wording.Business.remoteControl
            });
            AdditionalElementRemis.Insert(0, new ElementRemis
            {
                Intitule = Wording.Business.garageKeys
            });
            AdditionalElementRemis.Insert(0, new ElementRemis
            {
                Intitule = Wording.Business.badges
            });
            AdditionalElementRemis.Insert(0, new ElementRemis
            {
                Intitule = Wording.Business.letterBoxKeys
            });
            AdditionalElementRemis.Insert(0, new ElementRemis
            {
                Intitule = Wording.Business.landingDoorKeys
            });

            IsProprietaireDestinataire = true;
            Destinataire = string.Empty;
            AssistantName = string.Empty;
            AssistantFonction = string.Empty;

            RepresentantName = string.Empty;
            RepresentantFonction = string.Empty;

            AdditionalInfoComplementaires = new List<InfoComplementaire>();
        }

        /// <summary>
        /// Keeps the tenants whose occupancy covers today. A tenant passes when the entry date is
        /// unset or not later than LocalTodayAtMidnightUtc, and the exit date is unset or not
        /// earlier than it. Because the tests are negated, a date equal to that instant counts as
        /// current. Example: entry unset and exit yesterday is excluded; entry yesterday and exit
        /// unset is included.
        /// </summary>
        private List<Client> GetCurrentLocataires()
        {
            var locataires = new List<Client>();

            foreach (var locataire in AdditionalLocataires)
            {
                if (locataire.DateEntree == ApplicationServices.NO_DATE_SELECTED || !(locataire.DateEntree > DateTools.LocalTodayAtMidnightUtc()))
                {
                    if (locataire.DateSortie == ApplicationServices.NO_DATE_SELECTED || !(locataire.DateSortie < DateTools.LocalTodayAtMidnightUtc())) //la date de fin du locataire peut etre à null
                    {
                        locataires.Add(locataire);
                    }
                }
            }
            return locataires;
        }

        /// <summary>
        /// ToList returns a new list, so a caller can change the list it gets without touching
        /// AdditionalLocataires. The elements themselves are shared.
        /// </summary>
        private List<Client> GetAllLocataires()
        {
            return AdditionalLocataires.ToList();
        }

        /// <summary>
        /// For OTHER it returns the free text in BienString. For any other value it returns the
        /// enum's ValueToString text.
        /// </summary>
        public string GetBienTypeString()
        {
            return BienType == BienEnum.OTHER ? BienString : BienType.ValueToString();
        }

        //---------deserialisation

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            // Runs after a deserializer that honors OnDeserializedAttribute, as Json.NET does. A
            // missing JSON list or AppelFondsFinal becomes an empty instance, so the contact
            // methods can call Any safely. AdditionalNumeros and the obsolete clients keep
            // whatever the JSON gave.
            AdditionalLocataires = AdditionalLocataires ?? new List<Client>();
            AdditionalProprietaires = AdditionalProprietaires ?? new List<Client>();
            AdditionalGestionnairesBiens = AdditionalGestionnairesBiens ?? new List<Gestionnaire>();
            AdditionalInfoComplementaires = AdditionalInfoComplementaires ?? new List<InfoComplementaire>();
            AdditionalElementRemis = AdditionalElementRemis ?? new List<ElementRemis>();
            AppelFondsFinal = AppelFondsFinal ?? new PieceJointe();
        }

        /// <summary>
        /// The base preparation runs first. Then each [Ignore]d member is serialized into its blob
        /// column. A new structured member needs a line here and a matching read in Initialize, or
        /// it is lost on a database round trip.
        /// </summary>
        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);

            AdditionalGestionnairesBiensBlob = await serializer.SerializeAsync(AdditionalGestionnairesBiens).NoSync(); ;
            AdditionalLocatairesBlob = await serializer.SerializeAsync(AdditionalLocataires).NoSync(); ;
            AdditionalNumerosBlob = await serializer.SerializeAsync(AdditionalNumeros).NoSync(); ;
            AdditionalProprietairesBlob = await serializer.SerializeAsync(AdditionalProprietaires).NoSync(); ;
            // The two single obsolete clients are serialized as they are, even when null, and
            // Initialize restores them without a fallback.
            ObsoleteLocataireBlob = await serializer.SerializeAsync(ObsoleteLocataire).NoSync(); ;
            ObsoleteProprietaireBlob = await serializer.SerializeAsync(ObsoleteProprietaire).NoSync(); ;
            AdditionalElementRemisBlob = await serializer.SerializeAsync(AdditionalElementRemis).NoSync(); ;
            AdditionalInfoComplementairesBlob = await serializer.SerializeAsync(AdditionalInfoComplementaires).NoSync(); ;
            AppelFondsFinalBlob = await serializer.SerializeAsync(AppelFondsFinal).NoSync(); ;
        }

        /// <summary>
        /// Reverses BeforeSaving after the base initialization. Each list blob that deserializes to
        /// null becomes an empty list, and AppelFondsFinal becomes a new PieceJointe.
        /// ObsoleteProprietaire and ObsoleteLocataire can stay null.
        /// </summary>
        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);

            var addNumeros = await serializer.DeserializeFromInternalObjectAsync<List<Numero>>(AdditionalNumerosBlob);
            AdditionalNumeros = addNumeros ?? new List<Numero>();

            ObsoleteProprietaire = await serializer.DeserializeFromInternalObjectAsync<Client>(ObsoleteProprietaireBlob);

            var addProps = await serializer.DeserializeFromInternalObjectAsync<List<Client>>(AdditionalProprietairesBlob);
            AdditionalProprietaires = addProps ?? new List<Client>();

            ObsoleteLocataire = await serializer.DeserializeFromInternalObjectAsync<Client>(ObsoleteLocataireBlob);

            var addLocs = await serializer.DeserializeFromInternalObjectAsync<List<Client>>(AdditionalLocatairesBlob);
            AdditionalLocataires = addLocs ?? new List<Client>();

            var addGestBiens = await serializer.DeserializeFromInternalObjectAsync<List<Gestionnaire>>(AdditionalGestionnairesBiensBlob);
            AdditionalGestionnairesBiens = addGestBiens ?? new List<Gestionnaire>();

            var addElRm = await serializer.DeserializeFromInternalObjectAsync<List<ElementRemis>>(AdditionalElementRemisBlob);
            AdditionalElementRemis = addElRm ?? new List<ElementRemis>();

            var addInfos = await serializer.DeserializeFromInternalObjectAsync<List<InfoComplementaire>>(AdditionalInfoComplementairesBlob);
            AdditionalInfoComplementaires = addInfos ?? new List<InfoComplementaire>();

            var appelFondsFinal = await serializer.DeserializeFromInternalObjectAsync<PieceJointe>(AppelFondsFinalBlob);
            AppelFondsFinal = appelFondsFinal ?? new PieceJointe();
        }

        /// <summary>
        /// A group gets a key only when it is non-empty, so a plan with no contacts returns an
        /// empty dictionary. The Gestionnaire and Proprietaire entries are the live lists, but
        /// Locataire is a copy from GetAllLocataires. Tenants are not filtered by date here.
        /// </summary>
        public Dictionary<ContactStatus, IEnumerable<ClientBase>> GetAllContacts()
        {
            var contacts = new Dictionary<ContactStatus, IEnumerable<ClientBase>>();

            if (AdditionalGestionnairesBiens.Any())
            {
                contacts[ContactStatus.Gestionnaire] = AdditionalGestionnairesBiens;
            }
            if (AdditionalProprietaires.Any())
            {
                contacts[ContactStatus.Proprietaire] = AdditionalProprietaires;
            }
            var locataires = GetAllLocataires();
            if (locataires.Any())
            {
                contacts[ContactStatus.Locataire] = locataires;
            }

            return contacts;
        }

        /// <summary>
        /// For Location or ActiviteProfessionnelle, managers take priority. Owners are added only
        /// when there are no managers and no tenants at all. Tenants are then filtered to current
        /// ones by GetCurrentLocataires. For any other residence type, only owners are returned.
        /// Example: a rental with one owner and one tenant whose exit date has passed gives an
        /// empty dictionary. The owner is skipped because the tenant list is not empty, and the
        /// tenant is filtered out.
        /// </summary>
        public Dictionary<ContactStatus, IEnumerable<ClientBase>> GetRestrictedContacts()
        {
            var contacts = new Dictionary<ContactStatus, IEnumerable<ClientBase>>();

            if (TypeResidence == TypeResidence.Location || TypeResidence == TypeResidence.ActiviteProfessionnelle)
            {
                // This is an if/else: when managers exist, owners are never included for these
                // residence types.
                if (AdditionalGestionnairesBiens.Any())
                {
                    contacts[ContactStatus.Gestionnaire] = AdditionalGestionnairesBiens;
                }
                else if (AdditionalProprietaires.Any() && !AdditionalLocataires.Any())
                {
                    contacts[ContactStatus.Proprietaire] = AdditionalProprietaires;
                }

                // The outer check only avoids calling GetCurrentLocataires on an empty list. A
                // Locataire key is still omitted when no tenant is current.
                if (AdditionalLocataires.Any())
                {
                    var locataires = GetCurrentLocataires();
                    if (locataires.Any())
                    {
                        contacts[ContactStatus.Locataire] = locataires;
                    }
                }
            }
            else
            {
                if (AdditionalProprietaires.Any())
                {
                    contacts[ContactStatus.Proprietaire] = AdditionalProprietaires;
                }
            }

            return contacts;
        }

        /// <summary>
        /// Returns whatever LazySerialization.GetAsync yields for the key. No creation happens
        /// here; use GetOrCreatePlanInfosChangesAsync when a document must exist.
        /// </summary>
        public async Task<PlanInfosChanges> GetPlanInfosChangesAsync()
        {
            var planInfosChanges = await LazySerialization.GetAsync<PlanInfosChanges>(PlanInfosChanges.Prefix + IdParent);

            return planInfosChanges;
        }

        /// <summary>
        /// On creation, IdRoot and IdParent are passed so the new changes document is linked to the
        /// same root and parent as this plan.
        /// </summary>
        public async Task<PlanInfosChanges> GetOrCreatePlanInfosChangesAsync()
        {
            var planInfosChanges = await LazySerialization.GetOrCreateAsync<PlanInfosChanges>(PlanInfosChanges.Prefix + IdParent, IdRoot, IdParent);

            return planInfosChanges;
        }

        /// <summary>
        /// Copies every field from source, Id and Revision included, so the target takes the
        /// source's identity. Lists are rebuilt by cloning each element; null lists and null
        /// elements stay null. ObsoleteProprietaire is assigned directly, while ObsoleteLocataire
        /// goes through Clone. The blob columns are not copied, so BeforeSaving must run before
        /// this copy is stored. source.AppelFondsFinal must be non-null, since its Clone is called
        /// without a null check.
        /// </summary>
        public void Clone(PlanInfos source)
        {
            Id = source.Id;
            Revision = source.Revision;

            IdRoot = source.IdRoot;
            IdParent = source.IdParent;

            DateReception = source.DateReception;
            DateReceptionMode = source.DateReceptionMode;
            IsReceived = source.IsReceived;
            ObsoleteDateAPreciser = source.ObsoleteDateAPreciser;
            DateLivraison = source.DateLivraison;
            DateLivraisonMode = source.DateLivraisonMode;
            IsDelivered = source.IsDelivered;
            IsSCCM = source.IsSCCM;
            Entity = source.Entity;
            EntityString = source.EntityString;

            RaisonSocial = source.RaisonSocial;
            SiegeSocial = source.SiegeSocial;
            Capital = source.Capital;
            Siret = source.Siret;
            DateActeDeVente = source.DateActeDeVente;
            Notaire = source.Notaire;
            AdresseActeDeVente = source.AdresseActeDeVente;

            BienType = source.BienType;
            BienString = source.BienString;
            BienNumber = source.BienNumber;
            ObsoleteGarageNumber = source.ObsoleteGarageNumber;
            ObsoleteParkingNumber = source.ObsoleteParkingNumber;

            AdditionalNumeros = source.AdditionalNumeros?.Select(an => an?.Clone()).ToList();

            ObsoleteProprietaire = source.ObsoleteProprietaire;

            TypeResidence = source.TypeResidence;

            AdditionalProprietaires = source.AdditionalProprietaires?.Select(ap => ap?.Clone()).ToList();

            ObsoleteLocataire = source.ObsoleteLocataire?.Clone();

            AdditionalLocataires = source.AdditionalLocataires?.Select(al => al?.Clone()).ToList();

            AdditionalGestionnairesBiens = source.AdditionalGestionnairesBiens?.Select(agb => agb?.Clone()).ToList();

            ObsoleteDoorKeys = source.ObsoleteDoorKeys;
            ObsoleteDoorKeysRef = source.ObsoleteDoorKeysRef;
            ObsoleteLetterBoxKeys = source.ObsoleteLetterBoxKeys;
            ObsoleteLetterBoxKeysRef = source.ObsoleteLetterBoxKeysRef;
            ObsoleteBadge = source.ObsoleteBadge;
            ObsoleteBadgeRef = source.ObsoleteBadgeRef;
            ObsoleteGarageKeys = source.ObsoleteGarageKeys;
            ObsoleteGarageKeysRef = source.ObsoleteGarageKeysRef;
            ObsoleteRemoteControl = source.ObsoleteRemoteControl;
            ObsoleteRemoteControlRef = source.ObsoleteRemoteControlRef;

            IsProprietaireDestinataire = source.IsProprietaireDestinataire;
            Destinataire = source.Destinataire;

            AdditionalElementRemis = source.AdditionalElementRemis?.Select(aer => aer?.Clone()).ToList();

            PdlEdf = source.PdlEdf;
            NumEau = source.NumEau;
            PceGaz = source.PceGaz;
            EcsNumber = source.EcsNumber;
            ElectricityMeter = source.ElectricityMeter;
            GazMeter = source.GazMeter;
            WaterMeter = source.WaterMeter;
            EcsMeter = source.EcsMeter;

            Banque = source.Banque;
            MontantTotal = source.MontantTotal;
            Montant = source.Montant;
            ModePaiement = source.ModePaiement;
            ModePaiementString = source.ModePaiementString;
            ObservationsPaiement = source.ObservationsPaiement;

            IsRepresented = source.IsRepresented;
            RepresentantName = source.RepresentantName;
            RepresentantFonction = source.RepresentantFonction;
            IsAssisted = source.IsAssisted;
            AssistantName = source.AssistantName;
            AssistantFonction = source.AssistantFonction;
            OwnerEmailReceptionAgreement = source.OwnerEmailReceptionAgreement;

            AdditionalInfoComplementaires = source.AdditionalInfoComplementaires?.Select(aic => aic?.Clone()).ToList();
            AppelFondsFinal = source.AppelFondsFinal.Clone();
        }

        /// <summary>
        /// Satisfies IAncestorChild by returning IdRoot.
        /// </summary>
        public string GetAncestorId()
        {
            return IdRoot;
        }
    }
}
