/*
 * Adds "minutes" and the minute id to the site route. This is the common root for the minute,
 * section and customization services.
 */
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services.Minute
{
    public abstract class SiteMinuteServiceBase : SiteServiceBase
    {
        private static readonly string MINUTES = "minutes";

        protected string _siteMinuteId;

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, MINUTES, _siteMinuteId);
        protected SiteMinuteServiceBase(string siteId, string siteMinuteId) : base(siteId)
        {
            _siteMinuteId = siteMinuteId;
        }
    }
}
