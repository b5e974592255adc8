/*
 * Commits a site's queued co-ownership board member changes. Its path adds coownershipboardmembers
 * to the site contacts path, and members are wrapped in CoOwnershipBoardMemberDto. The pending
 * list is the changes object's own list, which the commit edits in place.
 */
using System.Collections.Generic;
using System.Net.Http;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Site.Clients;
using BatMobile.Site.Clients.SharedAreas;
using BatMobile.Skeleton.Synchronization.Dto;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services.SharedAreasContacts
{
    public class CoOwnershipBoardMembersService : SharedAreasContactsServiceBase<CoOwnershipBoardMember>
    {
        /// <summary>
        /// Final path segment, after /chantierservices/, the site id and contacts.
        /// </summary>
        private static readonly string COOWNERSHIP_BOARD_MEMBERS = "coownershipboardmembers";

        protected override string RelativeUrl =>
            UrlBuilder.Combine(base.RelativeUrl, COOWNERSHIP_BOARD_MEMBERS);

        public CoOwnershipBoardMembersService(string siteId) : base(siteId)
        {
        }

        public override object GetDtoFromElements(IEnumerable<CoOwnershipBoardMember> elements) =>
            new CoOwnershipBoardMemberDto(elements);

        public override List<KeyValuePair<CoOwnershipBoardMember, HttpMethod>> GetChangesFromSharedAreasContacts(
            SharedAreasContactsChanges changes) => changes.CoOwnershipBoardMembersChanges;
    }
}
