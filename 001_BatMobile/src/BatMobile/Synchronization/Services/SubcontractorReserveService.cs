/*
 * Document service for subcontractor reserves. Create goes to the base create URL plus "standard";
 * commit goes to RelativeUrl with "update" and "standard" and carries no item id.
 */
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Model;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services
{
    public class SubcontractorReserveService : DocumentBaseService
    {
        protected override string CommitRelativeUrl => UrlBuilder.Combine(RelativeUrl, "update", "standard");
        protected override string CreateRelativeUrl => UrlBuilder.Combine(base.CreateRelativeUrl, "standard");

        public SubcontractorReserveService(DocumentBase document) : base(document)
        {
        }
    }
}
