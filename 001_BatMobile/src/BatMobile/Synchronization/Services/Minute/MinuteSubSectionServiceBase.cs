/*
 * Extends a single-section route with "subsections" and the sub-section id, so derived services
 * address one sub-section below site, minute and section. The id is set in the constructor and is
 * read each time the route is built.
 */
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services.Minute
{
    public abstract class MinuteSubSectionServiceBase : MinuteSectionServiceBase
    {
        private static readonly string SUBSECTIONS = "subsections";

        protected string _minuteSubSectionId;

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, SUBSECTIONS, _minuteSubSectionId);
        
        protected MinuteSubSectionServiceBase(string siteId, string siteMinuteId, string minuteSectionId, string minuteSubSectionId)
            : base(siteId, siteMinuteId, minuteSectionId)
        {
            _minuteSubSectionId = minuteSubSectionId;
        }
    }
}
