/*
 * Holds a plan's named areas as one persisted document: the list lives in memory, is written to
 * the AreasBlob column as JSON just before saving and is read back from it on initialisation,
 * while IdRoot and IdPlan get columns of their own.
 */
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Site.Plan
{
    /// <summary>
    /// The named areas of a plan, stored under Prefix + plan id; a position inside one of them
    /// takes its Localisation.
    /// </summary>
    [Serializable, DatabaseTable(DatabaseTableType.Standard), SiteTable]
    public class LocalizedAreas : DocumentBase
    {
        public static string Prefix = nameof(LocalizedAreas);

        [JsonIgnore, Column(nameof(AreasBlob))]
        public string AreasBlob { get; set; }

        /// <summary>
        /// Kept out of the table but carried in the JSON form under "LocalizedAreas"; AreasBlob is
        /// the reverse, a column hidden from JSON.
        /// </summary>
        [JsonProperty("LocalizedAreas")]
        [Ignore]
        protected List<LocalizedArea> _areas { get; set; }

        [JsonProperty(PropertyName = nameof(IdRoot))]
        [Column(nameof(IdRoot))]
        public string IdRoot { get; set; }

        [JsonProperty(PropertyName = nameof(IdPlan))]
        [Column(nameof(IdPlan))]
        public string IdPlan { get; set; }

        public LocalizedAreas() : base()
        {
            _areas = new List<LocalizedArea>();
        }

        public LocalizedAreas(string id, string idRoot, string idPlan) : base(id)
        {
            _areas = new List<LocalizedArea>();
            IdRoot = idRoot;
            IdPlan = idPlan;
        }

        /// <summary>
        /// Hands out the list itself, not a copy, already wrapped in a completed task.
        /// </summary>
        public Task<IEnumerable<LocalizedArea>> GetLocalizedAreasAsync() => Task.FromResult<IEnumerable<LocalizedArea>>(_areas);

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);
            AreasBlob = JsonConvert.SerializeObject(_areas);
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);
            // A null deserialisation result falls back to an empty list, so the areas are not null
            // after initialisation.
            _areas = (await serializer.DeserializeFromInternalObjectAsync<List<LocalizedArea>>(AreasBlob)) ?? new List<LocalizedArea>();
        }
    }
}
