/*
 * Builds web addresses under the server metadata's BelneRelWebUrl and passes them, with a spaceId
 * query pair from the current session, to the inherited NavigateToAsync. Each URL property is
 * rebuilt on every read and falls back to a new DefaultServerMetadata when
 * ApplicationServices.ServerMetadata is null. The signature URL keeps a {0} slot that
 * string.Format fills with the site id just before navigating.
 */
namespace BatMobile.ResourceNavigation.Navigators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using SDK.Utils;
    using Skeleton;
    using Skeleton.Utils;
    using Wording;

    public class BelneRelWebNavigator : ThirdPartyNavigatorBase
    {
        public static string AuditCompositionWebUrl =>
            UrlBuilder.Combine(
                (ApplicationServices.ServerMetadata ?? new BatMobile.Skeleton.Synchronization.DefaultServerMetadata()).BelneRelWebUrl,
                "audit-form-designer/audit-form-templates"
            );

        public static string NotificationsUrl =>
            UrlBuilder.Combine(
                (ApplicationServices.ServerMetadata ?? new BatMobile.Skeleton.Synchronization.DefaultServerMetadata()).BelneRelWebUrl,
                Business.urlNotifications
            );

        /// <summary>
        /// The "{0}" segment is a format slot rather than a path, so this value must go through
        /// string.Format before use; for example, siteId "42" replaces {0} in the site segment.
        /// </summary>
        public static string SiteDocumentNewSignature =>
            UrlBuilder.Combine(
                (ApplicationServices.ServerMetadata ?? new BatMobile.Skeleton.Synchronization.DefaultServerMetadata()).BelneRelWebUrl,
                "site",
                "{0}",
                "documents",
                "signatures",
                "new"
            );

        protected override string GetNavigationTarget() => "app-web";

        /// <summary>
        /// Wraps the spaceId of the session's current space as a sequence, which each caller then
        /// copies into an array or list.
        /// </summary>
        protected IEnumerable<KeyValuePair<string, string>> GetDefaultQueryParameters()
            => new KeyValuePair<string, string>("spaceId", ApplicationServices.Session.Space.Id).AsEnumerable();

        public async Task NavigateToAuditFormsAsync()
        {
            await this.NavigateToAsync(AuditCompositionWebUrl, this.GetDefaultQueryParameters().ToArray());
        }

        public async Task NavigateToNotificationsAsync()
        {
            await this.NavigateToAsync(NotificationsUrl, this.GetDefaultQueryParameters().ToArray());
        }

        public async Task NavigateToSiteNewDocumentSignatureAsync(string siteId, string jobId)
        {
            // Copied into a list so that jobId can be appended after the default spaceId pair.
            List<KeyValuePair<string, string>> qps = this.GetDefaultQueryParameters().ToList();
            qps.Add(new KeyValuePair<string, string>("jobId", jobId));

            await this.NavigateToAsync(string.Format(SiteDocumentNewSignature, siteId), qps.ToArray());
        }
    }
}
