/*
 * Holds a site's descriptive data as a stored document whose Address exists in two forms: an
 * object exchanged in JSON, and a serialized string in the AddressBlob database column.
 * BeforeSaving turns the object into the blob, and Initialize turns the blob back into the object.
 * The OnDeserialized hook covers JSON input, so after any of these paths Address is non-null.
 */
using System;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Model;
using BatMobile.Synchronization.Services;
using Newtonsoft.Json;
using SQLite;
using System.Runtime.Serialization;
using System.Threading.Tasks;


namespace BatMobile.Site.Infos
{
    [Serializable]
    [DatabaseTable( DatabaseTableType.Standard )]
    public class SiteInfosModel : SingleIllustratedDocumentBase
    {
        #region Properties

        [Column( "IdRoot" )]
        public string IdRoot { get; set; }

        /// <summary>
        /// Exchanged in JSON under the key "Operation", not "Name".
        /// </summary>
        [JsonProperty( "Operation" )]
        public string Name { get; set; }

        /// <summary>
        /// Database-only copy of Address, kept out of JSON; BeforeSaving is the only place here
        /// that refreshes it.
        /// </summary>
        [JsonIgnore]
        [Column( "AddressBlob" )]
        public string AddressBlob { get; set; }

        [JsonProperty( "AddressChantier" )]
        [Ignore]
        public Address Address { get; set; }

        public string AdditionalInfo { get; set; }

        public string Client { get; set; }

        public string Agency { get; set; }

        #endregion

        #region Constructor

        public SiteInfosModel() : base() { }

        public SiteInfosModel(string idRoot, string id) : base( id )
        {
            Name = string.Empty;
            IdRoot = idRoot;
            Address = new Address();
        }

        #endregion

        #region SerializationHandler

        /// <summary>
        /// JSON that omits "AddressChantier" still leaves an empty Address rather than null.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            Address = Address ?? new Address();
        }

        public override string GetSerialTypeName()
        {
            return "ChantierInfos";
        }

        /// <summary>
        /// The base save step runs first, then the current Address is written into its column.
        /// </summary>
        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving( serializer );

            AddressBlob = await serializer.SerializeAsync( Address );
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize( serializer );

            var addr = await serializer.DeserializeFromInternalObjectAsync<Address>( AddressBlob );

            // A blob that deserializes to null is replaced with an empty Address.
            Address = addr ?? new Address();
        }
        #endregion

        /// <summary>
        /// Each call creates a new service bound to this instance.
        /// </summary>
        public override DocumentBaseService GetDocumentService() => new SiteInfosService( this );
    }
}
