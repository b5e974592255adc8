/*
 * Settings document for one root that lists the ids of its grilles in a set. In the database the
 * set is stored as a serialized blob column, written in BeforeSaving and read in Initialize. In
 * JSON it is stored under "GrilleIds". A legacy single id under "GrilleId" is merged into the set
 * by Convert, which the read methods call first.
 */
using BatMobile.Database;
using BatMobile.Referentiel;
using BatMobile.Referentiel.GrillesCotation;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Serialization;
using SQLite;

namespace BatMobile.Site.GrillesCotation.Settings
{
    [Serializable, DatabaseTable(DatabaseTableType.Standard), SiteTable]
    public class GrilleCotationSettings : DocumentBase
    {
        public static string Prefix = "GrilleCotationSettings";
        
        [JsonProperty, Column("IdRoot")]
        public string IdRoot { get; set; }

        /// <summary>
        /// Legacy JSON field holding a single grille id. Convert adds it to the set but never
        /// clears it.
        /// </summary>
        [JsonProperty("GrilleId")]
        public string ObsoleteGrilleId { get; set; }

        /// <summary>
        /// Database form of the id set. It is written only in BeforeSaving and read only in
        /// Initialize.
        /// </summary>
        [JsonIgnore, Column("GrillesIdsBlob")]
        public string GrillesIdsBlob { get; set; }

        /// <summary>
        /// Bound to JSON under "GrilleIds" but excluded from the SQLite columns, so the database
        /// depends on GrillesIdsBlob.
        /// </summary>
        [JsonProperty("GrilleIds")]
        [Ignore]
        protected HashSet<string> _grilleIds { get; set; }

        [JsonIgnore, Ignore]
        public IEnumerable<string> GrilleIds => _grilleIds;
        
        /// <summary>
        /// Leaves _grilleIds null until Convert or Initialize runs. AddGrille
        /// needs the set to exist first.
        /// </summary>
        public GrilleCotationSettings()
        {
        }

        public GrilleCotationSettings(string idRoot, string id) : base(id)
        {
            IdRoot = idRoot;
            _grilleIds = new HashSet<string>();
        }

        private async Task<bool> GrilleExists(string id)
        {
            return (await LazySerialization.GetAsync<GrilleCotation>(id).NoSync()) != null;
        }

        protected void Convert()
        {
            // This creates the set if it is missing. Because it is a HashSet, calling Convert
            // repeatedly never duplicates the legacy id.
            _grilleIds = _grilleIds ?? new HashSet<string>();
            if (ObsoleteGrilleId != null)
            {
                _grilleIds.Add(ObsoleteGrilleId);
            }
        }

        public async Task<SiteModel> GetChantierAsync()
        {
            return await LazySerialization.GetAsync<SiteModel>(IdRoot).NoSync();
        }

        public async Task<IEnumerable<GrilleCotation>> GetGrillesAsync()
        {
            Convert();
            var grilles = await LazySerialization.GetBulkAsync<GrilleCotation>(_grilleIds.ToList()).NoSync();
            // Ids that load as null fail the `is {ToDelete: false}` pattern and are dropped, and
            // so are grilles marked ToDelete.
            return grilles.Where(grille => grille is {ToDelete: false});
        }

        public void AddGrille(GrilleCotation grille)
        {
            _grilleIds.Add(grille.Id);
        }

        public async Task<bool> HasGrillesAsync()
        {
            Convert();
            var any = false;

            foreach (var id in _grilleIds)
            {
                // `||` short-circuits: once one grille exists, the remaining ids are not loaded.
                // Unlike GetGrillesAsync, this check ignores ToDelete.
                any = any || await GrilleExists(id).NoSync();
            }

            return any;
        }
        
        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();
            GrillesIdsBlob = await serializer.SerializeAsync(_grilleIds).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();
            var ids = await serializer.DeserializeFromInternalObjectAsync<HashSet<string>>(GrillesIdsBlob).NoSync();
            // A null deserialization result becomes an empty set. The legacy GrilleId is not
            // merged here and is added only when Convert runs.
            _grilleIds = ids ?? new HashSet<string>();
        }
    }
}
