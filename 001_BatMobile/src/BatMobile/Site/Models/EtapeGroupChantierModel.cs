/*
 * Holds a named group of steps for a site, keyed by IdRoot. It keeps a second step list under
 * EtapesObvobex and a map from Garanties values to custom wordings. The lists and the map travel
 * in JSON as nested data and in the table as serialized text columns. BeforeSaving writes them
 * into the blob columns and Initialize reads them back. For serialization, the map is exposed
 * through SerializableGaranties as a list of key/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Serialization;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.Models
{
    [DatabaseTable(DatabaseTableType.Standard)]
    [Serializable]
    [SiteTable]
    public class EtapeGroupChantierModel : DocumentBase
    {
        [JsonProperty("IdRoot")]
        [Column("IdRoot")]
        public string IdRoot { get; set; }

        [JsonProperty("Nom")]
        public string Nom { get; set; }

        /// <summary>
        /// Private, but JsonProperty still makes Newtonsoft read and write it under the name
        /// Etapes. The same holds for _etapesObvobex.
        /// </summary>
        [JsonProperty("Etapes")]
        [Ignore]
        List<Etape> _etapes { get; set; }

        [JsonIgnore]
        [Column("EtapesBlob")]
        public string EtapesBlob { get; set; }

        /// <summary>
        /// Returns the live list itself, not a copy.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public IEnumerable<Etape> ListEtapes { get { return _etapes; } }

        [JsonProperty("EtapesObvobex")]
        [Ignore]
        List<Etape> _etapesObvobex { get; set; }

        [JsonIgnore]
        [Column("EtapesObvobexBlob")]
        public string EtapesObvobexBlob { get; set; }

        [JsonIgnore]
        [Ignore]
        public IEnumerable<Etape> ListEtapesObvobex { get { return _etapesObvobex; } }

        [JsonIgnore]
        [Column("SerializableGarantiesBlob")]
        public string SerializableGarantiesBlob { get; set; }

        [JsonProperty("Garanties")]
        [Ignore]
        public List<SerializableObjectDictionary> SerializableGaranties
        {
            get
            {
                // A null or empty map yields null rather than an empty list.
                return _garantieNames?.Count > 0 ? _garantieNames.Select(item =>
                                                                new SerializableObjectDictionary
                                                                {
                                                                    Key = item.Key,
                                                                    Value = item.Value
                                                                }).ToList() : null;
            }
            set
            {
                // A null value leaves the current map untouched. Keys are parsed from their text,
                // so a key matching no Garanties name or number throws, and a repeated key throws
                // from Dictionary.Add. A value that is not a string is stored as null.
                if (value != null)
                {
                    _garantieNames = new Dictionary<Garanties, string>();
                    foreach (var item in value)
                    {
                        _garantieNames.Add((Garanties)Enum.Parse(typeof(Garanties), item.Key.ToString()), item.Value as string);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each guarantee to the wording set for it in this group.
        /// </summary>
        protected Dictionary<Garanties, string> _garantieNames;

        [JsonIgnore]
        [Ignore]
        public IEnumerable<Garanties> DefaultGaranties
        {
            get
            {
                // Lists every Garanties value except None, in the order Enum.GetValues returns
                // them.
                var ret = Enum.GetValues(typeof(Garanties)).Cast<Garanties>();
                return ret.Except(new List<Garanties> { Garanties.None });
            }
        }

        public EtapeGroupChantierModel() { }

        /// <summary>
        /// The collections start empty so a new group can be filled without null checks.
        /// </summary>
        public EtapeGroupChantierModel(string idRoot, string id)
            :base(id)
        {
            IdRoot = idRoot;
            _etapes = new List<Etape>();
            _etapesObvobex = new List<Etape>();
            _garantieNames = new Dictionary<Garanties, string>();
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            Nom = Nom ?? string.Empty;
            _etapes = _etapes ?? new List<Etape>();
            _etapesObvobex = _etapesObvobex ?? new List<Etape>();
            _garantieNames = _garantieNames ?? new Dictionary<Garanties, string>();
        }

        public string GetName(Garanties garantie)
        {
            // Uses the default name when no wording is stored, or when Translator reports the
            // stored text as the standard business wording. Otherwise it returns the custom text.
            return string.IsNullOrEmpty(_garantieNames.TryGetValue(garantie))
                || Translator.IsDefaultBusinessWording(_garantieNames.TryGetValue(garantie), garantie.GarantieToKey()) ? garantie.GetDefaultName() : _garantieNames.TryGetValue(garantie);
        }

        public override string GetSerialTypeName()
        {
            return "EtapeGroupChantier";
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);

            EtapesBlob = await serializer.SerializeAsync(_etapes);
            // Reads the getter, so an empty map is serialized as null.
            SerializableGarantiesBlob = await serializer.SerializeAsync(SerializableGaranties);
            EtapesObvobexBlob = await serializer.SerializeAsync(_etapesObvobex);
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);

            Nom = Nom ?? string.Empty;

            var etapes = await serializer.DeserializeFromInternalObjectAsync<List<Etape>>(EtapesBlob);
            _etapes = etapes ?? new List<Etape>();

            var etapesObvobex = await serializer.DeserializeFromInternalObjectAsync<List<Etape>>(EtapesObvobexBlob);
            _etapesObvobex = etapesObvobex ?? new List<Etape>();

            // Guards the map before the setter below runs.
            _garantieNames = _garantieNames ?? new Dictionary<Garanties, string>();

            var serializableGaranties = await serializer.DeserializeFromInternalObjectAsync<List<SerializableObjectDictionary>>(SerializableGarantiesBlob);
            // The empty-list fallback still reaches the setter, which then installs a new empty
            // map and drops any wording held before.
            SerializableGaranties = serializableGaranties ?? new List<SerializableObjectDictionary>();
        }

        /// <summary>
        /// One entry per guarantee except None. Each entry holds the custom wording or the default
        /// from GetName.
        /// </summary>
        public Dictionary<Garanties, string> GetDefaultGarantiesWordings() => DefaultGaranties.ToDictionary(garantie => garantie,
                                                                                                        garantie => GetName(garantie));
    }
}
