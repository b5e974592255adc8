/*
 * Navigation parameter that carries the identifier of a deleted site minute, set through the
 * constructor.
 */
using BatMobile.Skeleton.Navigation;

namespace BatMobile.Site.CompteRendu.Views.MinuteMenu
{
    public class MinuteDeletedParameter : INavigationParameter
    {
        public string SiteMinuteId { get; set; }

        public MinuteDeletedParameter(string siteMinuteId)
        {
            SiteMinuteId = siteMinuteId;
        }
    }
}
