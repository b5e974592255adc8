/*
 * Holds a company record that is stored as a database row and also exchanged as JSON. Address and
 * photo travel as nested objects in JSON but as serialized text columns in the table. BeforeSaving
 * writes Adresse and Photo into AdresseBlob and PhotoBlob, and Initialize reads them back, so a
 * row loaded from the table has usable objects only after Initialize runs. The deserialization
 * hook and Initialize both replace missing values with new objects or empty strings.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Referentiel;
using BatMobile.SDK.Serialization;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Model;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.Models
{
    [DatabaseTable(DatabaseTableType.Standard)]
    [ReferentielTable]
    [Serializable]
    public class EntrepriseModel : DocumentBase
    {
        /// <summary>
        /// Table-only text form of Adresse, left out of JSON because Adresse itself is written
        /// there.
        /// </summary>
        [JsonIgnore]
        [Column("AdresseBlob")]
        public string AdresseBlob { get; set; }

        /// <summary>
        /// Not a column; it is filled from AdresseBlob by Initialize.
        /// </summary>
        [JsonProperty("Adresse")]
        [Ignore]
        public Address Adresse { get; set; }

        public string Nom { get; set; }
        public string Telephone { get; set; }
        public string Siret { get; set; }

        public bool IsEnabled { get; set; }
        public string Email { get; set; }

        [JsonIgnore]
        [Column("PhotoBlob")]
        public string PhotoBlob { get; set; }

        [JsonProperty("Photo")]
        [Ignore]
        public PieceJointe Photo { get; set; }

        public EntrepriseModel() { }

        /// <summary>
        /// idRoot is accepted but not stored. A new company starts enabled, with empty non-null
        /// name, email, address and photo.
        /// </summary>
        public EntrepriseModel(string idRoot, string id)
            :base(id)
        {
            Photo = new PieceJointe();
            IsEnabled = true;
            Nom = string.Empty;
            Email = string.Empty;
            Adresse = new Address();
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c) 
        {
            Adresse = Adresse ?? new Address();
            Photo = Photo ?? new PieceJointe();
            Nom = Nom ?? string.Empty;
            Email = Email ?? string.Empty;
        }

        public override string GetSerialTypeName()
        {
            return "Entreprise"; 
        }

        /// <summary>
        /// The blobs are rebuilt on each save, so edits to Adresse or Photo reach the row only
        /// through this step.
        /// </summary>
        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);

            AdresseBlob = await serializer.SerializeAsync(Adresse);
            PhotoBlob = await serializer.SerializeAsync(Photo);
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);

            // A null result falls back to a new object, so Adresse and Photo are never null after
            // this.
            var adresse = await serializer.DeserializeFromInternalObjectAsync<Address>(AdresseBlob);
            Adresse = adresse ?? new Address();

            var photo = await serializer.DeserializeFromInternalObjectAsync<PieceJointe>(PhotoBlob);
            Photo = photo ?? new PieceJointe();

            Nom = Nom ?? string.Empty;
            Email = Email ?? string.Empty;
        }
    }
}
