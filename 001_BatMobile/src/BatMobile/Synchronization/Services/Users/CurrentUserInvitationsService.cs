/*
 * Lists the current user's invitations with a GET on the users v2 path plus currentuser and
 * invitations, read into a list of InvitationDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Spaces;

namespace BatMobile.Synchronization.Services.Users
{
    public class CurrentUserInvitationsService : CurrentUserServiceBase
    {
        private static readonly string INVITATIONS = "invitations";

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, INVITATIONS);

        public async Task<List<InvitationDto>> GetCurrentUserInvitationsAsync()
        {
            return await GetAsync<List<InvitationDto>>();
        }
    }
}
