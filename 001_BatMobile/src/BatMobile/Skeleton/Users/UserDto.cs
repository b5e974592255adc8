/*
 * Holds a user record that moves between JSON and a SQLite table. The list and the two
 * dictionaries are ignored by SQLite and are stored only through string blob columns. BeforeSaving
 * serializes them into those blobs, and Initialize rebuilds them from the blobs, falling back to
 * empty collections. Save and SaveForImport pass the instance to SaveAsync and SaveForImportAsync.
 * The picture methods build the cached file name and the relative URL of the picture service.
 */
using BatMobile.Database;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SolbeRia.XForms.SDK.Utils;
using SQLite;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Users
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class UserDto : ISavable, ICloneable<UserDto>, IPicturable
    {
        /// <summary>
        /// This is the SQLite primary key, and it is also the prefix of the picture file name.
        /// </summary>
        [PrimaryKey]
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("firstname")]
        public string FirstName { get; set; }

        [JsonProperty("lastname")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("enabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("hasPicture")]
        public bool HasPicture { get; set; }

        [JsonProperty("pictureTimestamp")]
        public DateTime? PictureTimestamp { get; set; }

        [JsonProperty("userKey")]
        public string UserKey { get; set; }

        [JsonProperty("userKind")]
        public UserKind UserKind { get; set; }

        /// <summary>
        /// Representation of the <see cref="SpaceIds"/> property in the database
        /// </summary>
        [JsonIgnore]
        [Column("SpaceIdsBlob")]
        public string SpaceIdsBlob { get; set; }

        /// <summary>
        /// Ignored by SQLite, so only SpaceIdsBlob reaches the table. TypeBySpace and
        /// EntrepriseBySpace below follow the same pattern.
        /// </summary>
        [JsonProperty("spaceIds")]
        [Ignore]
        public List<string> SpaceIds { get; set; }

        /// <summary>
        /// Representation of the <see cref="TypeBySpace"/> property in the database
        /// </summary>
        [JsonIgnore]
        [Column("TypeBySpaceBlob")]
        public string TypeBySpaceBlob { get; set; }

        [JsonProperty("typeBySpace")]
        [Ignore]
        public Dictionary<string, ApplicationStatus> TypeBySpace { get; set; }

        /// <summary>
        /// Representation of the <see cref="EntrepriseBySpace"/> property in the database
        /// </summary>
        [JsonIgnore]
        [Column("EntrepriseBySpaceBlob")]
        public string EntrepriseBySpaceBlob { get; set; }

        [JsonProperty("entrepriseBySpace")]
        [Ignore]
        public Dictionary<string, string> EntrepriseBySpace { get; set; }

        /// <summary>
        /// Leaves all three collections null. They become non-null only through OnDeserialized,
        /// Initialize or a setter.
        /// </summary>
        public UserDto()
        {
        }

        /// <summary>
        /// JSON without spaceIds, typeBySpace or entrepriseBySpace leaves empty collections instead of null.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            SpaceIds = SpaceIds ?? new List<string>();
            TypeBySpace = TypeBySpace ?? new Dictionary<string, ApplicationStatus>();
            EntrepriseBySpace = EntrepriseBySpace ?? new Dictionary<string, string>();
        }

        public async Task BeforeSaving(BatMobile.SDK.Serialization.ISerializer serializer)
        {
            JsonSerializerSettings customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            // Auto makes Json.NET write a $type entry only where a value's runtime type differs
            // from its declared type.
            customSerializerSettings.TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto;

            // The blobs change only here or through their setters. A write that skips this step
            // stores whatever the blobs held before, not the current collections.
            SpaceIdsBlob = await serializer.SerializeAsync(SpaceIds, customSerializerSettings).NoSync();
            TypeBySpaceBlob = await serializer.SerializeAsync(TypeBySpace, customSerializerSettings).NoSync();
            EntrepriseBySpaceBlob = await serializer.SerializeAsync(EntrepriseBySpace, customSerializerSettings).NoSync();
        }

        public async Task Initialize(BatMobile.SDK.Serialization.ISerializer serializer)
        {
            // Each result is checked for null right after it is read. Every collection is
            // therefore non-null once Initialize finishes, even for an empty or missing blob.
            SpaceIds = await serializer.DeserializeFromInternalObjectAsync<List<string>>(SpaceIdsBlob).NoSync();
            SpaceIds = SpaceIds ?? new List<string>();

            TypeBySpace = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, ApplicationStatus>>(TypeBySpaceBlob).NoSync();
            TypeBySpace = TypeBySpace ?? new Dictionary<string, ApplicationStatus>();

            EntrepriseBySpace = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, string>>(EntrepriseBySpaceBlob).NoSync();
            EntrepriseBySpace = EntrepriseBySpace ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Sauvegarder l'instance d'une UserDto
        /// </summary>
        public async Task Save()
        {
            // This is the ordinary save. SaveForImport below uses SaveForImportAsync instead,
            // which is the path CurrentUserServices takes when importing the current user.
            await this.SaveAsync();
        }

        /// <summary>
        /// Sauvegarder l'instance d'une UserDto pour l'import
        /// </summary>
        public async Task SaveForImport()
        {
            await this.SaveForImportAsync();
        }

        /// <summary>
        /// hh is the 12-hour hour with no AM/PM marker, so a time of 15:05:09 gives 030509 in the
        /// name. Without a timestamp, an Id of "u1" gives "u1_.jpg".
        /// </summary>
        public string GetPictureIdentifier() => Id + "_" + (PictureTimestamp.HasValue ? PictureTimestamp.Value.ToString("yyyyMMdd_hhmmss") : string.Empty) + ".jpg";
        /// <summary>
        /// SpaceIds and both dictionaries are copied so the clone can change them without touching
        /// the source; SpaceIds must not be null.
        /// </summary>
        public UserDto Clone()
        {
            // The three blob properties are not copied and stay null on the clone. The clone needs
            // BeforeSaving before its blobs match its collections.
            return new UserDto()
            {
                Id = this.Id,
                Username = this.Username,
                FirstName = this.FirstName,
                LastName = this.LastName,
                UserKey = this.UserKey,
                UserKind = this.UserKind,
                HasPicture = this.HasPicture,
                IsEnabled = this.IsEnabled,
                PictureTimestamp = this.PictureTimestamp,
                Email = this.Email,
                SpaceIds = new List<string>(this.SpaceIds),
                TypeBySpace = Tools.CloneDictionnary(this.TypeBySpace),
                EntrepriseBySpace = Tools.CloneDictionnary(this.EntrepriseBySpace)
            };
        }

        public string GetAttachmentKey(string attachmentId)
        {
            return attachmentId;
        }

        public string GetAttachmentWebServiceRelativeURI(string attachmentId)
        {
            // A new CurrentUserPictureService is created on each call to obtain the relative URL.
            return new BatMobile.Synchronization.Services.Users.CurrentUserPictureService().GetRelativeUrl();
        }
    }
}
