/*
 * Document service for reserve comments whose delete and item URLs are both RelativeUrl itself,
 * with no {0} placeholder for an id.
 */
using BatMobile.Site.Reserve.Comments;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services
{
    public class ReserveCommentsService : DocumentBaseService
    {
        protected override string DeleteRelativeUrl => RelativeUrl;
        protected override string ItemRelativeUrl => RelativeUrl;

        public ReserveCommentsService(ReserveComments reserveComments) : base(reserveComments)
        {
        }
    }
}
