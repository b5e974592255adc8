/*
 * Holds a site's shared-area contacts in three lists. In the database each list is stored as a
 * serialized string column (its *Blob property). SQLite ignores the lists themselves, while JSON
 * serializes them directly. BeforeSaving fills the blobs from the lists, and Initialize rebuilds
 * the lists from the blobs. IdRoot links the document to a SharedAreasContactsChanges document
 * keyed by that type's Prefix plus IdRoot.
 */
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Clients.SharedAreas
{
    [System.Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class SharedAreasContacts : DocumentBase
    {
        #region Properties

        /// <summary>
        /// Also makes up the key of the related changes document.
        /// </summary>
        public string IdRoot { get; set; }

        /// <summary>
        /// Each blob is JSON-ignored but stored as a column, and its list is the reverse, so each
        /// format holds only one copy of the data.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(PropertyManagementCompaniesBlob))]
        public string PropertyManagementCompaniesBlob { get; set; }

        [JsonProperty]
        [Ignore]
        public List<PropertyManagementCompany> PropertyManagementCompanies { get; set; }

        [JsonIgnore]
        [Column(nameof(CoOwnershipBoardMembersBlob))]
        public string CoOwnershipBoardMembersBlob { get; set; }

        [JsonProperty]
        [Ignore]
        public List<CoOwnershipBoardMember> CoOwnershipBoardMembers { get; set; }

        [JsonIgnore]
        [Column(nameof(ProjectManagerClientsBlob))]
        public string ProjectManagerClientsBlob { get; set; }

        [JsonProperty]
        [Ignore]
        public List<ProjectManagerClient> ProjectManagerClients { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Both constructors start with three empty lists, so callers can Add without null checks.
        /// </summary>
        public SharedAreasContacts()
        {
            PropertyManagementCompanies = new List<PropertyManagementCompany>();
            CoOwnershipBoardMembers = new List<CoOwnershipBoardMember>();
            ProjectManagerClients = new List<ProjectManagerClient>();
        }

        public SharedAreasContacts(string idRoot, string id) : base(id)
        {
            IdRoot = idRoot;

            PropertyManagementCompanies = new List<PropertyManagementCompany>();
            CoOwnershipBoardMembers = new List<CoOwnershipBoardMember>();
            ProjectManagerClients = new List<ProjectManagerClient>();
        }

        #endregion

        #region Save methods

        public async Task<SharedAreasContactsChanges> GetOrCreateSharedAreasContactsChangesAsync()
        {
            // Looks up the key Prefix + IdRoot, creating the changes document if it is absent. For
            // example, IdRoot "R1" gives SharedAreasContactsChanges.Prefix + "R1".
            return await LazySerialization.GetOrCreateAsync<SharedAreasContactsChanges>(IdRoot,
                SharedAreasContactsChanges.Prefix + IdRoot);
        }

        public async Task<SharedAreasContactsChanges> GetSharedAreasContactsChangesAsync()
        {
            // Uses the same key as above but never creates the document.
            return await LazySerialization.GetAsync<SharedAreasContactsChanges>(SharedAreasContactsChanges.Prefix + IdRoot);
        }
        #endregion

        #region Serialization Callbacks

        /// <summary>
        /// nameof gives the string "SharedAreasContacts"; the field is static but not readonly.
        /// </summary>
        public static string Prefix = nameof(SharedAreasContacts);
        public override async Task BeforeSaving(ISerializer serializer)
        {
            // The blobs must be rebuilt here from the current lists, or a save would write stale
            // strings.
            await base.BeforeSaving(serializer).NoSync();
            PropertyManagementCompaniesBlob = await serializer.SerializeAsync(PropertyManagementCompanies).NoSync();
            CoOwnershipBoardMembersBlob = await serializer.SerializeAsync(CoOwnershipBoardMembers).NoSync();
            ProjectManagerClientsBlob = await serializer.SerializeAsync(ProjectManagerClients).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();
            // Each list is rebuilt from its blob, and a null result becomes an empty list, so the
            // other members never see null lists after loading.
            PropertyManagementCompanies = await serializer.DeserializeFromInternalObjectAsync<List<PropertyManagementCompany>>(PropertyManagementCompaniesBlob).NoSync();
            PropertyManagementCompanies = PropertyManagementCompanies ?? new List<PropertyManagementCompany>();
            CoOwnershipBoardMembers = await serializer.DeserializeFromInternalObjectAsync<List<CoOwnershipBoardMember>>(CoOwnershipBoardMembersBlob).NoSync();
            CoOwnershipBoardMembers = CoOwnershipBoardMembers ?? new List<CoOwnershipBoardMember>();
            ProjectManagerClients = await serializer.DeserializeFromInternalObjectAsync<List<ProjectManagerClient>>(ProjectManagerClientsBlob).NoSync();
            ProjectManagerClients = ProjectManagerClients ?? new List<ProjectManagerClient>();
        }

        #endregion

        public SharedAreasContacts Clone()
        {
            // Copies Id, Revision and IdRoot and clones each element. A null element stays null,
            // and a null list stays null. The blobs are not copied; BeforeSaving rebuilds them.
            var sharedAreasContacts = new SharedAreasContacts
            {
                Id = Id,
                Revision = Revision,
                IdRoot = IdRoot,
                PropertyManagementCompanies = PropertyManagementCompanies?.Select(pmc => pmc?.Clone()).ToList(),
                CoOwnershipBoardMembers = CoOwnershipBoardMembers?.Select(cobm => cobm?.Clone()).ToList(),
                ProjectManagerClients = ProjectManagerClients?.Select(pmc => pmc?.Clone()).ToList()
            };

            return sharedAreasContacts;
        }
    }
}
