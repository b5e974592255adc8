/*
 * Stores a named group of Localisation entries tied to a root id, keeping the list in JSON under
 * "Localisations" and in the database as the LocalisationsBlob string. The list is private:
 * BeforeSaving serializes it into the blob after the base save step, Initialize rebuilds it from
 * the blob, and readers see it only through ListLocalisations. Both load paths replace a null list
 * or Nom with empty values.
 */
using System;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BatMobile.Site.Models
{
    [Serializable]
    [DatabaseTable( DatabaseTableType.Standard )]
    [SiteTable]
    public class LocalisationGroupChantierModel : DocumentBase
    {
        #region Properties

        [JsonProperty( "IdRoot" )]
        [Column( "IdRoot" )]
        public string IdRoot { get; set; }

        [JsonProperty( "Nom" )]
        public string Nom { get; set; }

        /// <summary>
        /// Private, but the JsonProperty attribute lets Json.NET read and write it.
        /// </summary>
        [JsonProperty( "Localisations" )]
        [Ignore]
        private List<Localisation> _localisations { get; set; }

        [JsonIgnore]
        [Column( "LocalisationsBlob" )]
        public string LocalisationsBlob { get; set; }

        /// <summary>
        /// Exposes the same list object, not a copy.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<Localisation> ListLocalisations => _localisations;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves the list null until OnDeserialized or Initialize runs, so ListLocalisations can
        /// return null on an instance built here and never loaded.
        /// </summary>
        public LocalisationGroupChantierModel() : base() { }

        public LocalisationGroupChantierModel(string idRoot, string id)
            : base( id )
        {
            IdRoot = idRoot;

            _localisations = new List<Localisation>();
        }

        #endregion

        #region SerializationHandler

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            Nom = Nom ?? string.Empty;
            _localisations = _localisations ?? new List<Localisation>();
        }

        public override string GetSerialTypeName()
        {
            return "LocalisationGroupChantier";
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving( serializer );

            LocalisationsBlob = await serializer.SerializeAsync( _localisations );
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize( serializer );

            var list = await serializer.DeserializeFromInternalObjectAsync<List<Localisation>>( LocalisationsBlob );
            // A blob that yields null becomes an empty list.
            _localisations = list ?? new List<Localisation>();

            Nom = Nom ?? string.Empty;
        }

        #endregion
    }
}
