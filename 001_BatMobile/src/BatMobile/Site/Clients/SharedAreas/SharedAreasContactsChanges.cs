using System;
using System.Collections.Generic;
using System.Net.Http;

namespace BatMobile.Site.Clients.SharedAreas
{
    /// <summary>
    /// Pending contact edits, one list per kind. Each entry pairs a contact with the HTTP method to
    /// send.
    /// </summary>
    [Serializable]
    public class SharedAreasContactsChanges
    {
        /// <summary>
        /// CommitChangesAsync removes the entries it has sent from these lists, so they empty as
        /// changes go out.
        /// </summary>
        public List<KeyValuePair<CoOwnershipBoardMember, HttpMethod>> CoOwnershipBoardMembersChanges =
            new List<KeyValuePair<CoOwnershipBoardMember, HttpMethod>>();

        public List<KeyValuePair<PropertyManagementCompany, HttpMethod>> PropertyManagementCompaniesChanges =
            new List<KeyValuePair<PropertyManagementCompany, HttpMethod>>();

        public List<KeyValuePair<ProjectManagerClient, HttpMethod>> ProjectManagerClientsChanges =
            new List<KeyValuePair<ProjectManagerClient, HttpMethod>>();
    }
}
