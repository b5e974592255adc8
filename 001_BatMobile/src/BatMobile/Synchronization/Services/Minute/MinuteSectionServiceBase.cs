/*
 * Narrows the sections route to one section by appending its id. Section-level and sub-section
 * services build on this route and pass the id through the constructor.
 */
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services.Minute
{
    public abstract class MinuteSectionServiceBase : MinuteSectionsServiceBase
    {
        protected string _minuteSectionId;

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, _minuteSectionId);

        protected MinuteSectionServiceBase(string siteId, string siteMinuteId, string minuteSectionId) : base(siteId, siteMinuteId)
        {
            _minuteSectionId = minuteSectionId;
        }
    }
}
