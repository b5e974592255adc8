/*
 * Treats an archived minute customization as a document. Both the item route and the delete route
 * are set to RelativeUrl, so reads and deletes share that one route.
 */
using BatMobile.Skeleton.Model;
using BatMobile.Synchronization.Services.PlanInfos;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services.Minute
{
    public class SiteMinuteArchivedCustomizationService : DocumentBaseService
    {
        protected override string ItemRelativeUrl => RelativeUrl;
        protected override string DeleteRelativeUrl => RelativeUrl;

        public SiteMinuteArchivedCustomizationService(DocumentBase document) : base(document)
        {
        }
    }
}
