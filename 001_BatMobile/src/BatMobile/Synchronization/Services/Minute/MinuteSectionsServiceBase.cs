/*
 * Appends "sections" to the minute route, so each section service starts from the path below site,
 * minutes and minute id.
 */
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services.Minute
{
    public abstract class MinuteSectionsServiceBase : SiteMinuteServiceBase
    {
        private static readonly string SECTIONS = "sections";

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, SECTIONS);

        protected MinuteSectionsServiceBase(string siteId, string siteMinuteId) : base(siteId, siteMinuteId)
        {
        }
    }
}
