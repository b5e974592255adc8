using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Threading.Tasks;

namespace BatMobile.Demo
{
    /// <summary>
    /// All instances share one fixed key, so each save writes the same single demo record.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.DemoOnly)]
    public class DemoContactInfos : ISavable
    {
        public static readonly string DemoContactInfosId = "DemoContactInfos";

        /// <summary>
        /// Identifiant de DemoContactInfos.
        /// </summary>
        [PrimaryKey]
        public string Id
        {
            // The key is always the constant, whatever was assigned.
            get => DemoContactInfosId;
            // Assignments from the database or deserialization are discarded so the key cannot
            // change.
            set { }
        }

        /// <summary>
        /// True si les informations de contact ont été envoyées.
        /// </summary>
        public bool IsSent { get; set; }

        /// <summary>
        /// Nom de famille de l'utilisateur courant.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Prénom de l'utilisateur courant.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Adresse mail de l'utilisateur courant.
        /// </summary>
        public string Mail { get; set; }

        /// <summary>
        /// Numéro de téléphone de l'utilisateur courant.
        /// </summary>
        public string Telephone { get; set; }

        /// <summary>
        /// Pays de l'utilisateur courant.
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Code du pays de l'utilisateur courant.
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// Source de la fiche (mél, Web, Appell téléphonique...)
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Société de l'utilisateur courant.
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// Langue
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// L'utilisateur a accepté la politique de traitement des informations.
        /// </summary>
        public bool IsAgree { get; set; }

        /// <summary>
        /// L'utilisateur a pris connaissance des informations du responsable de traitement.
        /// </summary>
        public bool HasSeenInfos { get; set; }

        public DemoContactInfos()
        {
            IsSent = false;
            HasSeenInfos = false;
        }

        public DemoContactInfos(string id)
        {
            IsSent = false;
            HasSeenInfos = false;
        }

        /// <summary>
        /// Newtonsoft.Json builds instances through this constructor, matching JSON names to
        /// parameters; isSent is false when absent, and HasSeenInfos is set afterwards through its
        /// setter.
        /// </summary>
        [JsonConstructor]
        public DemoContactInfos
            (
            string name,
            string firstName,
            string company,
            string language,
            string mail,
            string telephone,
            string country,
            string countryCode,
            string source,
            bool isAgree,
            bool isSent = false
            )
        {
            Name = name;
            FirstName = firstName;
            Mail = mail;
            Telephone = telephone;
            Country = country;
            CountryCode = countryCode;
            Source = source;
            Company = company;
            Language = language;
            IsAgree = isAgree;
            IsSent = isSent;
        }

        /// <summary>
        /// Looks up by the fixed id, so every caller works on the same record.
        /// </summary>
        public static async Task<DemoContactInfos> GetOrCreateCurrentDemoInfosAsync()
        {
            var result = await LazySerialization.GetOrCreateAsync<DemoContactInfos>(DemoContactInfosId);
            return result;
        }

        public virtual async Task Save()
        {
            if (!string.IsNullOrWhiteSpace(Id))
                await GenericSaver.Save(this).NoSync();
        }

        public virtual async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(Id))
                await GenericSaver.SaveForImport(this, null).NoSync();
        }

        /// <summary>
        /// Called just before saving to have a chance to unload heavy stuff.
        /// </summary>
        public Task BeforeSaving(ISerializer serializer)
        {
            // Nothing to unload here; a completed task lets the save continue at once.
            return Task.FromResult(true);
        }

        /// <summary>
        /// This is called just after deserialization to initialize eventual missing non serializable properties
        /// + to be able to do some migrations stuff.
        /// </summary>
        public Task Initialize(ISerializer serializer)
        {
            // No missing state or migration for this type; returns an already completed task.
            return Task.FromResult(true);
        }
    }
}
