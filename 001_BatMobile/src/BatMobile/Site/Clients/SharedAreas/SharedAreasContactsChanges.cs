/*
 * Keeps a pending list of contact changes per site for three contact kinds, each entry pairing a
 * contact with the HTTP method to replay. The change methods replace any earlier entry for the
 * same contact, so each contact holds one pending method. JSON sees the lists, while SQLite stores
 * three string blobs instead. BeforeSaving fills the blobs from the lists, and Initialize rebuilds
 * the lists from the blobs, so a loaded row must pass through Initialize before its lists are
 * used.
 */
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SQLite;

namespace BatMobile.Site.Clients.SharedAreas
{
    [System.Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SharedAreasContactsChanges : ISavable
    {
        /// <summary>
        /// The key is derived from Prefix and SiteId; for SiteId "42" it is
        /// "SharedAreasContactsChanges42". Any value assigned is discarded, so the key always
        /// follows SiteId.
        /// </summary>
        [PrimaryKey]
        public string Id
        {
            get { return $"{Prefix}{SiteId}"; }
            set { }
        }

        [JsonProperty] public string SiteId { get; set; }

        /// <summary>
        /// Each blob column holds the JSON of the matching list. Blobs are kept out of JSON, so
        /// only the lists travel there.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(PropertyManagementCompaniesChangesBlob))]
        public string PropertyManagementCompaniesChangesBlob { get; set; }

        [JsonIgnore]
        [Column(nameof(CoOwnershipBoardMembersChangesBlob))]
        public string CoOwnershipBoardMembersChangesBlob { get; set; }

        [JsonIgnore]
        [Column(nameof(ProjectManagerClientsChangesBlob))]
        public string ProjectManagerClientsChangesBlob { get; set; }

        /// <summary>
        /// SQLite ignores this list, and it is rebuilt from its blob. It stays null after the
        /// parameterless constructor until Initialize runs.
        /// </summary>
        [JsonProperty]
        [Ignore]
        public List<KeyValuePair<PropertyManagementCompany, HttpMethod>> PropertyManagementCompaniesChanges { get; protected set; }

        [JsonProperty]
        [Ignore]
        public List<KeyValuePair<CoOwnershipBoardMember, HttpMethod>> CoOwnershipBoardMembersChanges { get; protected set; }

        [JsonProperty]
        [Ignore]
        public List<KeyValuePair<ProjectManagerClient, HttpMethod>> ProjectManagerClientsChanges { get; protected set; }

        /// <summary>
        /// Fixed to the class name, so ids of different sites differ only by SiteId.
        /// </summary>
        public static readonly string Prefix = nameof(SharedAreasContactsChanges);

        public SharedAreasContactsChanges()
        { }

        /// <summary>
        /// Only idRoot is stored. SiteId must be set before the cache registration below, because
        /// Id is computed from it.
        /// </summary>
        public SharedAreasContactsChanges(string idRoot, string id)
        {
            SiteId = idRoot;
            PropertyManagementCompaniesChanges = new List<KeyValuePair<PropertyManagementCompany, HttpMethod>>();
            CoOwnershipBoardMembersChanges = new List<KeyValuePair<CoOwnershipBoardMember, HttpMethod>>();
            ProjectManagerClientsChanges = new List<KeyValuePair<ProjectManagerClient, HttpMethod>>();
            SerializationCache.Instance.AddObject(Id, this);
        }

        /// <summary>
        /// Removes every entry whose contact Equals the given one, then appends the clone with the
        /// new method. Queuing Put and then Delete for one contact leaves a single Delete entry.
        /// </summary>
        public void ChangePropertyManagementCompany(PropertyManagementCompany client, HttpMethod httpMethod)
        {
            PropertyManagementCompaniesChanges.RemoveAll(p => p.Key.Equals(client));
            PropertyManagementCompaniesChanges.Add(
                new KeyValuePair<PropertyManagementCompany, HttpMethod>(client.Clone(), httpMethod));
        }

        public void ChangeCoOwnershipBoardMember(CoOwnershipBoardMember client, HttpMethod httpMethod)
        {
            CoOwnershipBoardMembersChanges.RemoveAll(p => p.Key.Equals(client));
            CoOwnershipBoardMembersChanges.Add(
                new KeyValuePair<CoOwnershipBoardMember, HttpMethod>(client.Clone(), httpMethod));
        }

        public void ChangeProjectManagerClient(ProjectManagerClient client, HttpMethod httpMethod)
        {
            ProjectManagerClientsChanges.RemoveAll(p => p.Key.Equals(client));
            ProjectManagerClientsChanges.Add(
                new KeyValuePair<ProjectManagerClient, HttpMethod>(client.Clone(), httpMethod));
        }

        /// <summary>
        /// Empties the three lists in place. They must already exist, which the two-argument
        /// constructor or Initialize ensures.
        /// </summary>
        public void ClearChanges()
        {
            PropertyManagementCompaniesChanges.Clear();
            CoOwnershipBoardMembersChanges.Clear();
            ProjectManagerClientsChanges.Clear();
        }

        #region Serialization Callbacks
        public async Task BeforeSaving(ISerializer serializer)
        {
            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            // Auto makes Newtonsoft write type names only where an object's runtime type differs
            // from its declared type, so derived contact types survive the round trip.
            customSerializerSettings.TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto;
            PropertyManagementCompaniesChangesBlob = await serializer.SerializeAsync(PropertyManagementCompaniesChanges, customSerializerSettings).NoSync();
            CoOwnershipBoardMembersChangesBlob = await serializer.SerializeAsync(CoOwnershipBoardMembersChanges, customSerializerSettings).NoSync();
            ProjectManagerClientsChangesBlob = await serializer.SerializeAsync(ProjectManagerClientsChanges, customSerializerSettings).NoSync();
        }

        /// <summary>
        /// Each deserialized list that comes back null is replaced by an empty one, so the change
        /// methods and ClearChanges can run on a row that never had changes.
        /// </summary>
        public async Task Initialize(ISerializer serializer)
        {
            PropertyManagementCompaniesChanges = await serializer.DeserializeFromInternalObjectAsync<List<KeyValuePair<PropertyManagementCompany, HttpMethod>>>(PropertyManagementCompaniesChangesBlob).NoSync();
            PropertyManagementCompaniesChanges = PropertyManagementCompaniesChanges ?? 
                new List<KeyValuePair<PropertyManagementCompany, HttpMethod>>();
            CoOwnershipBoardMembersChanges = await serializer.DeserializeFromInternalObjectAsync<List<KeyValuePair<CoOwnershipBoardMember, HttpMethod>>>(CoOwnershipBoardMembersChangesBlob).NoSync();
            CoOwnershipBoardMembersChanges = CoOwnershipBoardMembersChanges ??
                new List<KeyValuePair<CoOwnershipBoardMember, HttpMethod>>();
            ProjectManagerClientsChanges = await serializer.DeserializeFromInternalObjectAsync<List<KeyValuePair<ProjectManagerClient, HttpMethod>>>(ProjectManagerClientsChangesBlob).NoSync();
            ProjectManagerClientsChanges = ProjectManagerClientsChanges ??
                new List<KeyValuePair<ProjectManagerClient, HttpMethod>>();
        }
        #endregion

        #region Saver methods
        /// <summary>
        /// Save and SaveForImport both go through GenericSaver.SaveForImport.
        /// </summary>
        public async Task Save()
        {
            await GenericSaver.SaveForImport(this).NoSync();
        }

        public async Task SaveForImport()
        {
            await GenericSaver.SaveForImport(this).NoSync();
        }
        #endregion
    }
}
