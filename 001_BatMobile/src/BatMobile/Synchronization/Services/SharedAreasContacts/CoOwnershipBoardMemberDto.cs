/*
 * Wraps co-ownership board members in one list for a request body. The constructor copies the
 * given sequence and throws on null.
 */
using System.Collections.Generic;
using BatMobile.Site.Clients;

namespace BatMobile.Synchronization.Services.SharedAreasContacts
{
    [System.Serializable]
    public class CoOwnershipBoardMemberDto
    {
        public List<CoOwnershipBoardMember> CoOwnershipBoardMembers { get; set; }

        public CoOwnershipBoardMemberDto(IEnumerable<CoOwnershipBoardMember> coOwnershipBoardMembers)
        {
            CoOwnershipBoardMembers = new List<CoOwnershipBoardMember>(coOwnershipBoardMembers);
        }
    }
}
