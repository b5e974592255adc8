/*
 * Wraps a single read-only bien id so it can be passed as an INavigationParameter.
 */
using BatMobile.Skeleton.Navigation;

namespace BatMobile.Site.GrillesCotation.Navigation
{
    public class GdcNavigationParameter : INavigationParameter
    {
        public string BienId { get; }

        public GdcNavigationParameter(string bienId)
        {
            BienId = bienId;
        }
    }
}
