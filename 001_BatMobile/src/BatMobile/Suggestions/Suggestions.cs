/*
 * Keeps three lists of recent suggestion strings, newest first and at most ten each, and stores
 * them as one database row. The lists live in memory and are changed only through the Add methods,
 * which all share AddSuggestion. BeforeSaving serializes each list into its string column, and
 * Initialize rebuilds the lists from those columns. Save passes the object to GenericSaver through
 * SaveForImport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SQLite;

namespace BatMobile.Suggestions
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class Suggestions : ISavable
    {
        private List<string> _intituleInfosSuggestions;
        private List<string> _intituleElementsSuggestions;
        private List<string> _intituleNumerosSuggestions;

        /// <summary>
        /// AddSuggestion applies this cap to each list on its own.
        /// </summary>
        private static readonly int MAX_COUNT = 10;
        public static readonly string ID = nameof(Suggestions);

        #region Ctor

        public Suggestions()
        {
            _intituleElementsSuggestions = new List<string>();
            _intituleNumerosSuggestions = new List<string>();
            _intituleInfosSuggestions = new List<string>();
        }

        /// <summary>
        /// The id argument is ignored, because the key is always the class name.
        /// </summary>
        public Suggestions(string id) : this()
        {
        }

        #endregion

        [PrimaryKey]
        public string Id
        {
            // Every instance reports the same key and the setter throws away assigned values, so
            // all saves target a single row.
            get => ID;
            set { }
        }

        [Column(nameof(IntituleInfosSuggestionsBlob))]
        public string IntituleInfosSuggestionsBlob { get; set; }

        public List<string> IntituleInfosSuggestions => _intituleInfosSuggestions;

        [Column(nameof(IntituleElementsSuggestionsBlob))]
        public string IntituleElementsSuggestionsBlob { get; set; }

        public List<string> IntituleElementsSuggestions => _intituleElementsSuggestions;

        [Column(nameof(IntituleNumerosSuggestionsBlob))]
        public string IntituleNumerosSuggestionsBlob { get; set; }

        public List<string> IntituleNumerosSuggestions => _intituleNumerosSuggestions;

        /// <summary>
        /// Null or whitespace input is ignored. Any entry matching without regard to case is
        /// removed, and the new spelling goes to the front. For example, adding "a" to ["b","A"]
        /// gives ["a","b"]. If the list then holds eleven entries, the oldest one at index 10 is
        /// dropped.
        /// </summary>
        protected static void AddSuggestion(List<string> existingSuggestions, string suggestion)
        {
            if (!string.IsNullOrWhiteSpace(suggestion))
            {
                if (existingSuggestions.Any(s => string.Equals(s, suggestion, StringComparison.OrdinalIgnoreCase)))
                    existingSuggestions.RemoveAll(s => string.Equals(s, suggestion, StringComparison.OrdinalIgnoreCase));

                existingSuggestions.Insert(0, suggestion);

                if (existingSuggestions.Count > MAX_COUNT)
                    existingSuggestions.RemoveRange(MAX_COUNT, existingSuggestions.Count - MAX_COUNT);
            }
        }

        /// <summary>
        /// Looks up the row under the fixed ID through LazySerialization.
        /// </summary>
        public static async Task<Suggestions> GetOrCreateCurrentSuggestionsAsync()
        {
            return await LazySerialization.GetOrCreateAsync<Suggestions>(ID).NoSync();
        }

        public virtual async Task SaveForImport()
        {
            await GenericSaver.SaveForImport(this, null).NoSync();
        }

        public async Task Save()
        {
            await SaveForImport().NoSync();
        }

        /// <summary>
        /// The blobs hold the lists only as they were at this call, so later edits are stored only
        /// after it runs again.
        /// </summary>
        public async Task BeforeSaving(ISerializer serializer)
        {
            IntituleNumerosSuggestionsBlob = await serializer.SerializeAsync(_intituleNumerosSuggestions, null).NoSync();
            IntituleInfosSuggestionsBlob = await serializer.SerializeAsync(_intituleInfosSuggestions, null).NoSync();
            IntituleElementsSuggestionsBlob = await serializer.SerializeAsync(_intituleElementsSuggestions, null).NoSync();
        }

        /// <summary>
        /// A null deserialization result is replaced by an empty list, so the Add methods never
        /// receive null.
        /// </summary>
        public async Task Initialize(ISerializer serializer)
        {
            _intituleNumerosSuggestions = await serializer.DeserializeFromInternalObjectAsync<List<string>>(IntituleNumerosSuggestionsBlob, null).NoSync() ?? new List<string>();
            _intituleInfosSuggestions = await serializer.DeserializeFromInternalObjectAsync<List<string>>(IntituleInfosSuggestionsBlob, null).NoSync() ?? new List<string>();
            _intituleElementsSuggestions = await serializer.DeserializeFromInternalObjectAsync<List<string>>(IntituleElementsSuggestionsBlob, null).NoSync() ?? new List<string>();
        }

        public void AddIntituleElementsSuggestion(string suggestion) => AddSuggestion(_intituleElementsSuggestions, suggestion);

        public void AddIntituleNumerosSuggestion(string suggestion) => AddSuggestion(_intituleNumerosSuggestions, suggestion);

        public void AddIntituleInfosSuggestion(string suggestion) => AddSuggestion(_intituleInfosSuggestions, suggestion);
    }
}
