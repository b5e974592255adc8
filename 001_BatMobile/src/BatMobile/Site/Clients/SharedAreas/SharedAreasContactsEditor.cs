/*
 * Applies shared-area contact changes to two targets: the in-memory SharedAreasContacts lists and
 * the SharedAreasContactsChanges document. In the changes document each item is recorded with
 * HttpMethod.Put for an add or update and HttpMethod.Delete for a removal. CreateEditorAsync loads
 * the site, its contacts and the changes document, creating that document if it is absent. Callers
 * make Add, Modify and Delete calls, then call SaveChangesAsync, which saves only the changes
 * document.
 */
using BatMobile.Database.Accessors;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using BatMobile.Wording;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;

namespace BatMobile.Site.Clients.SharedAreas
{
    public class SharedAreasContactsEditor
    {
        #region Properties

        public SharedAreasContacts SharedAreasContacts { get; private set; }

        public SharedAreasContactsChanges SharedAreasContactsChanges { get; private set; }
        #endregion

        #region Constructors
        public SharedAreasContactsEditor(SharedAreasContacts sharedAreasContacts, SharedAreasContactsChanges sharedAreasContactsChanges)
        {
            SharedAreasContacts = sharedAreasContacts;
            SharedAreasContactsChanges = sharedAreasContactsChanges;
        }

        public static async Task<SharedAreasContactsEditor> CreateEditorAsync(string siteId)
        {
            // Each step needs the one before it: the site gives the contacts, and their IdRoot
            // keys the changes document.
            var site = await SitesAccessor.GetSiteAsync(siteId);
            var sharedAreasContacts = await site.GetSharedAreasContactsAsync().NoSync();
            var sharedAreasContactsChanges = await sharedAreasContacts.GetOrCreateSharedAreasContactsChangesAsync().NoSync();
            return new SharedAreasContactsEditor(sharedAreasContacts, sharedAreasContactsChanges);
        }
        #endregion

        #region Save method

        public async Task SaveChangesAsync()
        {
            // Only the changes document is saved here; the contacts lists are changed in memory
            // only.
            await SharedAreasContactsChanges.Save().NoSync();
        }
        #endregion

        #region Update Methods

        /// <summary>
        /// A non-empty old value that is not Equal to the new one is recorded as Delete before the
        /// new one is recorded as Put. Otherwise only the Put is recorded. For an add, oldClient is
        /// null, so there is a single Put.
        /// </summary>
        private void UpdatePropertyManagementCompany(PropertyManagementCompany newClient, PropertyManagementCompany oldClient = null)
        {
            if (oldClient != null &&
                !oldClient.IsEmpty() &&
                !newClient.Equals(oldClient))
            {
                SharedAreasContactsChanges.ChangePropertyManagementCompany(oldClient, HttpMethod.Delete);
            }

            SharedAreasContactsChanges.ChangePropertyManagementCompany(newClient, HttpMethod.Put);
        }

        /// <summary>
        /// Follows the same Delete-then-Put rule for board members.
        /// </summary>
        private void UpdateCoOwnershipBoardMember(CoOwnershipBoardMember newClient, CoOwnershipBoardMember oldClient = null)
        {
            if (oldClient != null &&
                !oldClient.IsEmpty() &&
                !newClient.Equals(oldClient))
            {
                SharedAreasContactsChanges.ChangeCoOwnershipBoardMember(oldClient, HttpMethod.Delete);
            }

            SharedAreasContactsChanges.ChangeCoOwnershipBoardMember(newClient, HttpMethod.Put);
        }

        /// <summary>
        /// Follows the same Delete-then-Put rule for project manager clients.
        /// </summary>
        private void UpdateProjectManagerClient(ProjectManagerClient newClient, ProjectManagerClient oldClient = null)
        {
            if (oldClient != null &&
                !oldClient.IsEmpty() &&
                !newClient.Equals(oldClient))
            {
                SharedAreasContactsChanges.ChangeProjectManagerClient(oldClient, HttpMethod.Delete);
            }

            SharedAreasContactsChanges.ChangeProjectManagerClient(newClient, HttpMethod.Put);
        }

        #endregion

        #region Save Methods

        /// <summary>
        /// The item is added to the list and recorded as a Put, with no duplicate check.
        /// </summary>
        public void AddPropertyManagementCompany(PropertyManagementCompany client)
        {
            SharedAreasContacts.PropertyManagementCompanies.Add(client);
            UpdatePropertyManagementCompany(client);
        }

        public void AddCoOwnershipBoardMember(CoOwnershipBoardMember client)
        {
            SharedAreasContacts.CoOwnershipBoardMembers.Add(client);
            UpdateCoOwnershipBoardMember(client);
        }

        public void AddProjectManagerClient(ProjectManagerClient client)
        {
            SharedAreasContacts.ProjectManagerClients.Add(client);
            UpdateProjectManagerClient(client);
        }

        public void DeletePropertyManagementCompany(PropertyManagementCompany client)
        {
            // Finds the first stored element that is Equal to client. The Delete is recorded even
            // when no element matches.
            var toRemove = SharedAreasContacts.PropertyManagementCompanies.FirstOrDefault(ic => ic.Equals(client));
            SharedAreasContacts.PropertyManagementCompanies.Remove(toRemove);
            SharedAreasContactsChanges.ChangePropertyManagementCompany(client, HttpMethod.Delete);
        }

        public void DeleteCoOwnershipBoardMember(CoOwnershipBoardMember client)
        {
            var toRemove = SharedAreasContacts.CoOwnershipBoardMembers.FirstOrDefault(ic => ic.Equals(client));
            SharedAreasContacts.CoOwnershipBoardMembers.Remove(toRemove);
            SharedAreasContactsChanges.ChangeCoOwnershipBoardMember(client, HttpMethod.Delete);
        }

        public void DeleteProjectManagerClient(ProjectManagerClient client)
        {
            var toRemove = SharedAreasContacts.ProjectManagerClients.FirstOrDefault(ic => ic.Equals(client));
            SharedAreasContacts.ProjectManagerClients.Remove(toRemove);
            SharedAreasContactsChanges.ChangeProjectManagerClient(client, HttpMethod.Delete);
        }

        public void ModifyPropertyManagementCompany(PropertyManagementCompany newClient, PropertyManagementCompany oldClient)
        {
            // The stored item is found by the old value before anything changes, then
            // Clone(newClient) is called on that same instance instead of replacing it in the
            // list. If no item matches, the changes are still recorded.
            var client = SharedAreasContacts.PropertyManagementCompanies.FirstOrDefault(ic => ic.Equals(oldClient));
            UpdatePropertyManagementCompany(newClient, oldClient);
            client?.Clone(newClient);
        }

        public void ModifyCoOwnershipBoardMember(CoOwnershipBoardMember newClient, CoOwnershipBoardMember oldClient)
        {
            // Follows the same find, record, then Clone order as for companies.
            var coOwnershipBoardMember = SharedAreasContacts.CoOwnershipBoardMembers.FirstOrDefault(ic => ic.Equals(oldClient));
            UpdateCoOwnershipBoardMember(newClient, oldClient);
            coOwnershipBoardMember?.Clone(newClient);
        }

        public void ModifyProjectManagerClient(ProjectManagerClient newProjectManagerClient, ProjectManagerClient oldProjectManagerClient)
        {
            // Follows the same find, record, then Clone order as for companies.
            var projectManagerClient = SharedAreasContacts.ProjectManagerClients.FirstOrDefault(ic => ic.Equals(oldProjectManagerClient));
            UpdateProjectManagerClient(newProjectManagerClient, oldProjectManagerClient);
            projectManagerClient?.Clone(newProjectManagerClient);
        }
        #endregion
    }
}
