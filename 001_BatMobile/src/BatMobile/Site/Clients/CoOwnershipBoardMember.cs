using System;

namespace BatMobile.Site.Clients
{
    /// <summary>
    /// A member of a co-ownership board, kept as a shared area contact.
    /// </summary>
    [Serializable]
    public partial class CoOwnershipBoardMember
    {
    }
}
