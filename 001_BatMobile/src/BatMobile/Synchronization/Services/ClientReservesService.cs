/*
 * Document service for client reserves whose create and commit calls go to "standard" variants;
 * commit combines RelativeUrl, "update" and "standard", so no item id appears in its path.
 */
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Model;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services
{
    public class ClientReservesService : DocumentBaseService
    {
        protected override string CommitRelativeUrl => UrlBuilder.Combine(RelativeUrl, "update", "standard");
        protected override string CreateRelativeUrl => UrlBuilder.Combine(base.CreateRelativeUrl, "standard");

        public ClientReservesService(DocumentBase document) : base(document)
        {
        }
    }
}
