/*
 * Keeps per-site lists of recently entered text values, offered as suggestions, and stores them as
 * one SQLite row. The Add methods edit the lists in memory: a repeated value moves to the front
 * and each list has a length cap. Dictionaries group these lists by lot, by form field or by audit
 * template. Before a row is written, BeforeSaving serializes each in-memory collection into its
 * string column; after a row is read, Initialize must run to rebuild the collections from those
 * strings. The non-blob collections are what JSON serialization carries, and OnDeserialized fills
 * any missing ones with empties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace BatMobile.Site.Suggestions
{
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    [System.Serializable]
    public class ChantierSuggestions : ISavable
    {
        /// <summary>
        /// Prepended to the site id to form the primary key, so Id and GetFileId give the same
        /// string for one site.
        /// </summary>
        private static readonly string Prefix = "Suggestions";
        /// <summary>
        /// Upper bound on each suggestion list; AddSuggestion cuts anything beyond this count from
        /// the end.
        /// </summary>
        static int MAX = 15;

        /// <summary>
        /// The blob columns hold the serialized form of the matching in-memory collections and are
        /// kept out of JSON; they are current only after BeforeSaving has run.
        /// </summary>
        [Column("LocalisationSuggestionsBlob")]
        [JsonIgnore]
        public string LocalisationSuggestionsBlob { get; set; }

        [Column("ObservationsSuggestionsBlob")]
        [JsonIgnore]
        public string ObservationsSuggestionsBlob { get; set; }

        [Column("PlanLocalisationSuggestionsBlob")]
        [JsonIgnore]
        public string PlanLocalisationSuggestionsBlob { get; set; }

        [Column("ReserveFormsSuggestionsBlob")]
        [JsonIgnore]
        public string ReserveFormsSuggestionsBlob { get; set; }

        [JsonProperty("chantierId")]
        public string ChantierId { get; set; }

        [Column("SerializableSuggestionsBlob")]
        [JsonIgnore]
        public string SerializableSuggestionsBlob { get; set; }

        /// <summary>
        /// Lists keyed by lot id; stored neither as a column nor directly in JSON, only through
        /// SerializableSuggestions and its blob.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public Dictionary<string, List<string>> ReserveTypeSuggestions { get; set; }

        /// <summary>
        /// Flattens ReserveTypeSuggestions into key/value pairs for serialization; yields null
        /// rather than an empty list when the dictionary is null or empty.
        /// </summary>
        [Ignore]
        public List<SerializableObjectDictionary> SerializableSuggestions
        {
            get
            {
                if (ReserveTypeSuggestions != null && ReserveTypeSuggestions.Count > 0)
                {
                    return ReserveTypeSuggestions.Select(item =>
                                                             new SerializableObjectDictionary
                                                             {
                                                                 Key = item.Key,
                                                                 Value = item.Value
                                                             }).ToList();
                }

                return null;
            }

            // Always replaces the dictionary, so assigning null leaves it empty. Only pairs whose
            // Value is a sequence of JSON tokens, as produced when deserializing into object-typed
            // values, are kept, each token read as a string; any other pair is dropped, and a
            // repeated key makes Add throw.
            set
            {
                ReserveTypeSuggestions = new Dictionary<string, List<string>>();
                if (value != null)
                {
                    foreach (var cnv in value)
                    {
                        if (cnv.Value is IEnumerable<JToken> list)
                        {
                            ReserveTypeSuggestions.Add(cnv.Key as string, list.Select(t => t.Value<string>()).ToList());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These lists and dictionaries are the working copies; SQLite ignores them and they reach
        /// the database only through the blob columns.
        /// </summary>
        [Ignore]
        public List<string> LocalisationSuggestions { get; set; }

        [Ignore]
        public List<string> ObservationsSuggestions { get; set; }

        [Ignore]
        public List<string> PlanLocalisationSuggestions { get; set; }

        /// <summary>
        /// JSON written from this property carries no type names, whereas the blob written by
        /// BeforeSaving uses TypeNameHandling.Auto.
        /// </summary>
        [JsonProperty("ReserveFormsSuggestions", TypeNameHandling = TypeNameHandling.None)]
        [Ignore]
        public Dictionary<string, List<string>> ReserveFormsSuggestions { get; set; }

        [Column("AuditFormSuggestionsBlob")]
        [JsonIgnore]
        public string AuditFormSuggestionsBlob { get; set; }
        
        [JsonProperty(
            "AuditFormSuggestions",
            TypeNameHandling = TypeNameHandling.None,
            ItemTypeNameHandling = TypeNameHandling.None
            )]
        [Ignore]
        public Dictionary<string, Dictionary<string, List<string>>> AuditFormSuggestions { get; set; }

        /// <summary>
        /// Derived from ChantierId; the setter discards its value, so SQLite or JSON can assign it
        /// without changing the key. For ChantierId "42" the key is "Suggestions42".
        /// </summary>
        [PrimaryKey]
        public string Id
        {
            get => Prefix + ChantierId;
            set
            {
            }
        }

        /// <summary>
        /// Every collection stays null until Initialize or deserialization fills it, and the Add
        /// methods would throw on a null list.
        /// </summary>
        public ChantierSuggestions()
        {
        }

        /// <summary>
        /// Starts every collection empty; assigning an empty list to SerializableSuggestions also
        /// creates an empty ReserveTypeSuggestions through that property's setter.
        /// </summary>
        [JsonConstructor]
        public ChantierSuggestions(string idRoot, string id)
        {
            ChantierId = idRoot;
            LocalisationSuggestions = new List<string>();
            ObservationsSuggestions = new List<string>();
            PlanLocalisationSuggestions = new List<string>();
            SerializableSuggestions = new List<SerializableObjectDictionary>();
            ReserveFormsSuggestions = new Dictionary<string, List<string>>();
            AuditFormSuggestions = new Dictionary<string, Dictionary<string, List<string>>>();
        }

        /// <summary>
        /// Moves a suggestion to the front of a most-recent-first list. The value is trimmed and
        /// blank values are ignored. Every entry equal to it, ignoring case under the current
        /// culture, is removed before the trimmed text goes in at index 0. Example: with 15 entries
        /// and a new value the list grows to 16, and RemoveRange(15, 1) drops the oldest; re-adding
        /// an existing value leaves the count unchanged. A null suggestion throws on Trim.
        /// </summary>
        protected static void AddSuggestion(List<string> existingSuggestions, string suggestion)
        {
            var suggTrim = suggestion.Trim();
            if (!string.IsNullOrWhiteSpace(suggTrim))
            {
                if (existingSuggestions.Any(s => s.Equals(suggTrim,
                                                          System.StringComparison.CurrentCultureIgnoreCase)))
                {
                    existingSuggestions.RemoveAll(s => s.Equals(suggTrim,
                                                                System.StringComparison.CurrentCultureIgnoreCase));
                }

                existingSuggestions.Insert(0, suggTrim);
                if (existingSuggestions.Count > MAX)
                {
                    existingSuggestions.RemoveRange(MAX, existingSuggestions.Count - MAX);
                }
            }
        }

        /// <summary>
        /// Needs ReserveTypeSuggestions to be non-null, which the two-argument constructor,
        /// Initialize or OnDeserialized ensure through the SerializableSuggestions setter.
        /// </summary>
        public void AddReserveTypeSuggestion(string idLot, string suggestion)
        {
            AddSuggestionToDictionary(idLot, suggestion, ReserveTypeSuggestions);
        }

        public void AddLocalisationSuggestion(string suggestion)
        {
            AddSuggestion(LocalisationSuggestions, suggestion);
        }

        public void AddObservationsSuggestion(string suggestion)
        {
            AddSuggestion(ObservationsSuggestions, suggestion);
        }

        public void AddPlanLocalisationSuggestion(string suggestion)
        {
            AddSuggestion(PlanLocalisationSuggestions, suggestion);
        }

        public void AddReserveFormsSuggestion(string idField, string suggestion)
        {
            AddSuggestionToDictionary(idField, suggestion, ReserveFormsSuggestions);
        }

        /// <summary>
        /// Creates the inner dictionary for a template the first time that template is used, then
        /// files the suggestion under the field id inside it.
        /// </summary>
        public void AddAuditFormSuggestion(string idTemplate, string fieldId, string suggestion)
        {
            if (!this.AuditFormSuggestions.ContainsKey(idTemplate))
            {
                this.AuditFormSuggestions[idTemplate] =  new Dictionary<string, List<string>>();
            }
            
            AddSuggestionToDictionary(fieldId, suggestion, this.AuditFormSuggestions[idTemplate]);
        }
        /// <summary>
        /// A blank suggestion is ignored. An existing key goes through AddSuggestion for trimming,
        /// de-duplication and the length cap; a new key gets a one-element list holding the
        /// suggestion as passed.
        /// </summary>
        public void AddSuggestionToDictionary(string idField, string suggestion, Dictionary<string, List<string>> dictionary)
        {
            if (!string.IsNullOrWhiteSpace(suggestion))
            {
                if (dictionary.ContainsKey(idField))
                {
                    var suggestions = dictionary[idField];
                    AddSuggestion(suggestions, suggestion);
                }
                else
                {
                    dictionary[idField] = new List<string> {suggestion};
                }
            }
        }

        /// <summary>
        /// Returns the stored dictionary itself when the form id is known, so changes made to it
        /// are kept; an unknown id gets a new empty dictionary that is not stored.
        /// </summary>
        public Dictionary<string, List<string>> GetAuditFormSuggestions(string formId)
        {
            if (this.AuditFormSuggestions.TryGetValue(formId, out var suggestions))
            {
                return suggestions;
            }
            else
                 return new Dictionary<string, List<string>>();
        }
        
        /// <summary>
        /// Runs after JSON deserialization and replaces any collection missing from the JSON with
        /// an empty one; SerializableSuggestions goes through its setter, so ReserveTypeSuggestions
        /// is rebuilt from the deserialized pairs or left empty.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            LocalisationSuggestions = LocalisationSuggestions ?? new List<string>();
            ObservationsSuggestions = ObservationsSuggestions ?? new List<string>();
            PlanLocalisationSuggestions = PlanLocalisationSuggestions ?? new List<string>();
            SerializableSuggestions = SerializableSuggestions ?? new List<SerializableObjectDictionary>();
            ReserveFormsSuggestions = ReserveFormsSuggestions ?? new Dictionary<string, List<string>>();
            AuditFormSuggestions = AuditFormSuggestions ?? new Dictionary<string, Dictionary<string, List<string>>>();
        }

        /// <summary>
        /// Must run before the row is written, since the blob columns are otherwise stale. The four
        /// list-based blobs use the serializer's default settings. The two nested dictionaries use
        /// default settings with TypeNameHandling.Auto, which writes a type name only where a
        /// value's runtime type differs from its declared type.
        /// </summary>
        public async Task BeforeSaving(ISerializer serializer)
        {
            LocalisationSuggestionsBlob = await serializer.SerializeAsync(LocalisationSuggestions).NoSync();
            ObservationsSuggestionsBlob = await serializer.SerializeAsync(ObservationsSuggestions).NoSync();
            PlanLocalisationSuggestionsBlob = await serializer.SerializeAsync(PlanLocalisationSuggestions).NoSync();
            SerializableSuggestionsBlob = await serializer.SerializeAsync(SerializableSuggestions).NoSync();

            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            ReserveFormsSuggestionsBlob =
                await serializer.SerializeAsync(ReserveFormsSuggestions, customSerializerSettings).NoSync();
            AuditFormSuggestionsBlob =
                await serializer.SerializeAsync(AuditFormSuggestions, customSerializerSettings).NoSync();
        }

        /// <summary>
        /// Must run after a row is loaded and before any Add method. Each blob is deserialized in
        /// turn, and a null result becomes an empty collection, so every collection ends up
        /// non-null.
        /// </summary>
        public async Task Initialize(ISerializer serializer)
        {
            var reserveFormsSuggestions =
                await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, List<string>>>(
                                    ReserveFormsSuggestionsBlob).NoSync();
            ReserveFormsSuggestions = reserveFormsSuggestions ?? new Dictionary<string, List<string>>();

            var auditFormSuggestions =
                await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, Dictionary<string, List<string>>
                >>(AuditFormSuggestionsBlob).NoSync();
            AuditFormSuggestions = auditFormSuggestions ?? new Dictionary<string, Dictionary<string, List<string>>>();
            
            var localisationSuggestions =
                await serializer.DeserializeFromInternalObjectAsync<List<string>>(LocalisationSuggestionsBlob)
                                .NoSync();
            LocalisationSuggestions = localisationSuggestions ?? new List<string>();

            var observationsSuggestions =
                await serializer.DeserializeFromInternalObjectAsync<List<string>>(ObservationsSuggestionsBlob).NoSync();
            ObservationsSuggestions = observationsSuggestions ?? new List<string>();

            var planLocalisationSuggestions =
                await serializer.DeserializeFromInternalObjectAsync<List<string>>(PlanLocalisationSuggestionsBlob)
                                .NoSync();
            PlanLocalisationSuggestions = planLocalisationSuggestions ?? new List<string>();

            // Assigned through the property setter, which rebuilds ReserveTypeSuggestions from the
            // pairs.
            var serializableSuggestions = await serializer
                                                .DeserializeFromInternalObjectAsync<
                                                     List<SerializableObjectDictionary>>(
                                                     SerializableSuggestionsBlob).NoSync();
            SerializableSuggestions = serializableSuggestions ?? new List<SerializableObjectDictionary>();
        }

        /// <summary>
        /// Builds the same key as Id without needing an instance, for finding a site's row.
        /// </summary>
        public static string GetFileId(string idRoot)
        {
            return Prefix + idRoot;
        }

        /// <summary>
        /// Hands the whole object to GenericSaver; SaveForImport does the same through
        /// GenericSaver's import path.
        /// </summary>
        public async Task Save()
        {
            if (!string.IsNullOrWhiteSpace(this.Id))
            {
                await GenericSaver.Save(this).NoSync();
            }
        }

        public async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(this.Id))
            {
                await GenericSaver.SaveForImport(this).NoSync();
            }
        }
    }
}
