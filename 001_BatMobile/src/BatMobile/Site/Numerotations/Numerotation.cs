/*
 * Keeps a site's numbering state: a global counter in NbReserve and per-plan counters in Counters,
 * keyed first by plan id and then by numbering key. Counters is exchanged as JSON under plansInfos
 * but is not a database column. BeforeSaving packs it into CountersBlob and Initialize unpacks it
 * after a load, so per-plan values survive storage only through those two steps.
 */
namespace BatMobile.Site.Numerotations
{
    using BatMobile.Database;
    using BatMobile.Skeleton.Save;
    using BatMobile.Utils;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using SQLite; 
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks; 

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class Numerotation : ISavable
    {
        #region Statics

        static readonly string Prefix = "Numerotation";
        public static readonly string TemporarySuffixe = "*";
        public static readonly string obvobex = "obvobex";
        public static readonly string opr = "opr";
        #endregion 

        #region Properties

        /// <summary>
        /// The key is built from ChantierId with the same prefix GetFileId adds, so assigning Id
        /// has no effect and there is one row per site.
        /// </summary>
        [PrimaryKey]
        public string Id { get { return Prefix + ChantierId; } set { } }

        [JsonProperty("nbNc")]
        [Column("NbReserve")]
        public int NbReserve { get; set; }

        public int Offset { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Column("CountersBlob")]
        public string CountersBlob { get; set; }

        [JsonProperty("plansInfos")]
        [Ignore]
        public Dictionary<string, Dictionary<string, int>> Counters { get; set; }

        [JsonProperty("last_editor")]
        public string LastEditor { get; set; }

        [JsonProperty("chantierId")]
        public string ChantierId { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; } 

        #endregion Properties

        #region Constructors

        public Numerotation() { }

        /// <summary>
        /// Counters starts empty here, while the parameterless constructor leaves it null, so the
        /// per-plan methods need this constructor, the copy constructor or Initialize to have run
        /// first.
        /// </summary>
        [JsonConstructor]
        public Numerotation(string idRoot, string id)
        {
            ChantierId = idRoot;
            Counters = new Dictionary<string, Dictionary<string, int>>();
        }

        public Numerotation(Numerotation toClone)
        {
            ChantierId = toClone.ChantierId;
            // Counters is copied per plan, so writes through either object stay separate.
            // Offset, LastEditor and Version are not copied.
            Counters = toClone.Counters?.ToDictionary(
                p => p.Key,
                p => p.Value == null ? null : new Dictionary<string, int>(p.Value));
            NbReserve = toClone.NbReserve;
        }

        #endregion

        /// <summary>
        /// For an unknown plan, this adds an empty dictionary and returns the stored instance, so
        /// callers write straight into Counters.
        /// </summary>
        private Dictionary<string, int> GetPlanInfo(string planId)
        {
            if (!Counters.ContainsKey(planId))
                Counters.Add(planId, new Dictionary<string, int>());
            return Counters[planId];
        }

        public int GetCurrentNumber()
        {
            return NbReserve;
        }

        public int SetCurrentNumber(int value)
        {
            NbReserve = value;
            return value;
        }

        public int IncrementCurrentNumber()
        {
            return SetCurrentNumber(GetCurrentNumber() + 1);
        }

        /// <summary>
        /// A missing key is created holding the increment itself: increment 3 on a new key stores
        /// and returns 3, and an existing 4 becomes 7.
        /// </summary>
        public int IncrementCurrentNumber(string key, string planId, int increment = 1)
        {
            Dictionary<string, int> planInfos = GetPlanInfo(planId);
            if (Counters[planId].ContainsKey(key))
                return Counters[planId][key] += increment;
            else
            {
                Counters[planId].Add(key, increment);
                return increment;
            }
        }
        
        public int DecrementCurrentNumber()
        {
            // The result is clamped so the global counter never drops below zero, and 0 stays 0.
            return SetCurrentNumber(Math.Max(GetCurrentNumber() - 1, 0));
        }

        public int DecrementCurrentNumber(string key, string planId, int decrement = 1)
        {
            Dictionary<string, int> planInfos = GetPlanInfo(planId);
            // It only subtracts when the key exists with a value above zero; otherwise nothing is
            // stored and 0 is returned.
            if (Counters[planId].ContainsKey(key) && Counters[planId][key] > 0)
                return Counters[planId][key] -= decrement;
            else
                return 0;
        }

        public int GetCurrentNumber(string key, string planId)
        {
            int number;
            Dictionary<string, int> planInfos = GetPlanInfo(planId);
            if (planInfos.TryGetValue(key, out number))
                return number;
            // An unset key reads as 1, while the increment path stores the increment itself for a
            // new key.
            return 1;
        }

        public static string GetFileId(string idRoot)
        {
            return Prefix + idRoot;
        }

        public async Task BeforeSaving(BatMobile.SDK.Serialization.ISerializer serializer)
        {
            await Task.Run(
                () =>
            {
                // Counters is serialized on a pool thread, including plan entries that were added
                // only by reads.
                CountersBlob = JsonConvert.SerializeObject(Counters);
            }).NoSync();
        }

        public async Task Initialize(BatMobile.SDK.Serialization.ISerializer serializer)
        {
            Dictionary<string, Dictionary<string, int>> deserializedCounters =
                await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, Dictionary<string, int>>>(
                    CountersBlob).NoSync();

            // A null result from the blob leaves an empty map rather than null, so the per-plan
            // methods keep working.
            Counters = deserializedCounters ?? new Dictionary<string, Dictionary<string, int>>();
        }

        public virtual async Task Save()
        {
            if (!string.IsNullOrWhiteSpace(Id)) await GenericSaver.Save(this).NoSync();
        }

        public virtual async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(Id)) await GenericSaver.SaveForImport(this).NoSync();
        }
    }
}
