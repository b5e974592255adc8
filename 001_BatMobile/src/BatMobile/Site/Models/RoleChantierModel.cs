/*
 * Models a role of a site, identified by a number and a name under a root id. Its persistence
 * shape matches LotChantierModel, but it has no reserve-type group.
 */
using System;
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using BatMobile.Site.Assignation;
using Newtonsoft.Json;
using SQLite;
using System.Runtime.Serialization;

namespace BatMobile.Site.Models
{
    [Serializable]
    [DatabaseTable( DatabaseTableType.Standard )]
    [SiteTable]
    public class RoleChantierModel : DocumentBase, ITacheChantier
    {
        #region Properties

        [JsonProperty( "IdRoot" )]
        [Column( "IdRoot" )]
        public string IdRoot { get; set; }

        [JsonProperty( "Num" )]
        public string Num { get; set; }

        [JsonProperty( "Nom" )]
        public string Nom { get; set; }

        /// <summary>
        /// Always inserts a space, so Num "" and Nom "Lead" give " Lead", unlike
        /// LotChantierModel.Label.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string Label => Num + " " + Nom;

        /// <summary>
        /// Always null: roles never resolve a reserve-type group.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public ReserveTypeGroupModel ReserveTypeGroup => null;

        #endregion

        #region Constructor

        public RoleChantierModel() : base() { }

        public RoleChantierModel(string idRoot, string id)
            : base( id )
        {
            IdRoot = idRoot;
            Num = string.Empty;
            Nom = string.Empty;
        }

        #endregion

        #region SerializationHandler

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            // JSON that omits either field still leaves empty strings rather than null.
            Num = Num ?? string.Empty;
            Nom = Nom ?? string.Empty;
        }

        public override string GetSerialTypeName()
        {
            return "RoleChantier";
        }

        #endregion
    }
}
