/*
 * Turns a per-site synchronization status into a localized message, and bundles a site's id, name
 * and status into a navigation parameter.
 */
using BatMobile.Skeleton.Navigation;
using BatMobile.Site;
using BatMobile.Wording;

namespace BatMobile.Skeleton.Synchronization
{
    public static class SingleSiteSynchroStatusExtensions
    {
        /// <summary>
        /// Flags are checked in priority order, Deleted, then Unavailable, then Error, so Deleted
        /// plus Error yields only the deleted message; none of these gives an empty string.
        /// </summary>
        public static string GetMessage(this SingleSiteSynchroStatus status, string siteName)
        {
            if (status.HasFlag(SingleSiteSynchroStatus.Deleted))
            {
                return string.Format(Business.synchroSiteNoAcess, siteName);
            }
            if (status.HasFlag(SingleSiteSynchroStatus.Unavailable))
            {
                return string.Format(Business.synchroSiteNotAvailable, siteName);
            }
            if (status.HasFlag(SingleSiteSynchroStatus.Error))
            {
                return string.Format(Business.synchroSiteError, siteName);
            }
            return string.Empty;
        }
    }

    public class SingleSiteSynchroParameter : INavigationParameter
    {
        public string Id { get; }

        public string Name { get; }

        public SingleSiteSynchroStatus Status { get; }

        /// <summary>
        /// Both site and site.SiteInfos must be non-null.
        /// </summary>
        public SingleSiteSynchroParameter(SiteModel site, SingleSiteSynchroStatus status)
        {
            Id = site.Id;
            Status = status;
            Name = site.SiteInfos.Name;
        }
    }
}
