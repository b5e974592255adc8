using Xamarin.Forms;

namespace BatMobile.Skeleton.Framework
{
    /*
        A small wrapper to avoid boring conflict with android's OS.Orientation
     */
    public enum PageOrientation
    {
        Landscape,
        Portrait,

        /// <summary>
        /// Horizontal orientation (landscape).
        /// </summary>
        Horizontal = Landscape,

        /// <summary>
        /// Vertical orientation (portrait).
        /// </summary>
        Vertical = Portrait
    }

    public static class PageOrientationExtention
    {
        /// <summary>
        /// Only a strictly wider size counts as landscape; a square such as 500×500 is portrait.
        /// </summary>
        public static PageOrientation FromSize(double width, double height)
        {
            return width > height ? PageOrientation.Landscape : PageOrientation.Portrait;
        }
    }
}
