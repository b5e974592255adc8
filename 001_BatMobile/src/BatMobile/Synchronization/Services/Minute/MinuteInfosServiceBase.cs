/*
 * Adds an "infos" segment after the section id, giving the base route shared by the infos and
 * assignation metadata services.
 */
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services.Minute
{
    public abstract class MinuteInfosServiceBase : MinuteSectionServiceBase
    {
        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, "infos");
        
        protected MinuteInfosServiceBase(string siteId, string siteMinuteId, string minuteSectionId) : base(siteId, siteMinuteId, minuteSectionId)
        {
        }
    }
}
