/*
 * Stores the site tree as a parent-to-children map, keyed by parent id with an ordered list of
 * child ids; SitesStructureManager uses Root as one of the keys. The map itself is not a database
 * column. BeforeSaving serializes it into StructureBlob and Initialize rebuilds it from that blob,
 * so BeforeSaving must run before a save and Initialize after a load.
 */
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using BatMobile.SDK.Serialization;
using Newtonsoft.Json;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using SQLite;

namespace BatMobile.Structure.Models
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SitesStructure : DocumentBase
    {
        public static readonly string UniqueId = "SitesStructure";

        #region Database properties
        [JsonIgnore]
        [Column("StructureBlob")]
        public string StructureBlob { get; set; }

        /// <summary>
        /// The dictionary is written to JSON without type names, while the blob written in
        /// BeforeSaving uses TypeNameHandling.Auto.
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
        [Ignore]
        public Dictionary<string, List<string>> Structure { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Structure stays null here until Initialize or JSON deserialization sets it.
        /// </summary>
        public SitesStructure() : base() { }
        public SitesStructure(string id) : base(id)
        {
            Structure = new Dictionary<string, List<string>>();
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            // Guarantees a non-null map when the JSON held no Structure value.
            Structure = Structure ?? new Dictionary<string, List<string>>();
        }

        #endregion

        #region Overrides

        public override async Task BeforeSaving(ISerializer serializer)
        {
            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            StructureBlob = await serializer.SerializeAsync(Structure, customSerializerSettings).NoSync();
        }
        public override async Task Initialize(ISerializer serializer)
        {
            Dictionary<string, List<string>> structure = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, List<string>>>(StructureBlob, null).NoSync();
			// An empty or null blob yields an empty map rather than null.
			Structure = structure ?? new Dictionary<string, List<string>>();
        }

        #endregion
    }
}
