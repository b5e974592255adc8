/*
 * Stores a named group of ReserveType entries, exchanged in JSON under the key "ReserveTypeGroup"
 * and persisted as the ReserveTypesBlob string column. BeforeSaving serializes the private list
 * into the blob after the base step, and Initialize rebuilds the list from it. Callers read the
 * list through ListReservesType, and both load paths turn a null list or Nom into empty values.
 */
using System;
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using BatMobile.SDK.Serialization;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Referentiel;


namespace BatMobile.Site.Models
{
    [Serializable]
    [DatabaseTable( DatabaseTableType.Standard )]
    [ReferentielTable]
    public class ReserveTypeGroupModel : DocumentBase
    {
        #region Properties
        [JsonProperty( "ReserveTypeGroup" )]
        [Ignore]
        private List<ReserveType> _reservesType { get; set; }

        [JsonIgnore]
        [Column( "ReserveTypesBlob" )]
        public string ReserveTypesBlob { get; set; }

        /// <summary>
        /// Exposes the same list object, not a copy.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ReserveType> ListReservesType => _reservesType;

        public string Nom { get; set; }
        #endregion

        #region Constructor

        public ReserveTypeGroupModel() : base() { }

        /// <summary>
        /// Calls the base parameterless constructor and then assigns Id directly, unlike the other
        /// models here, which pass the id to base.
        /// </summary>
        public ReserveTypeGroupModel(string id)
        {
            Id = id;
            Nom = String.Empty;
            _reservesType = new List<ReserveType>();
        }

        #endregion

        #region SerializationHandler

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            Nom = Nom ?? string.Empty;
            _reservesType = _reservesType ?? new List<ReserveType>();
        }

        public override string GetSerialTypeName()
        {
            return "ReserveTypeGroup";
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving( serializer );

            // Runs after the base save step, so the blob reflects the list at save time.
            ReserveTypesBlob = await serializer.SerializeAsync( _reservesType );
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize( serializer );

            var list = await serializer.DeserializeFromInternalObjectAsync<List<ReserveType>>( ReserveTypesBlob );
            // A blob that yields null becomes an empty list, so ListReservesType is non-null after
            // loading.
            _reservesType = list ?? new List<ReserveType>();

            Nom = Nom ?? string.Empty;
        }

        #endregion
    }
}
