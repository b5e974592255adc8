/*
 * Gives the point where the next pending reserve goes on a plan, shifted right on X only, with Y
 * unchanged.
 */
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Resolver
{
    
    public static class PendingReserveHelper
    {
        
        private static readonly double NextCoordinatesAbsoluteDelta = 30;
        private static readonly double NextCoordinatesRelativeDelta = 0.02;

        public static Point GetNextCoordinates(Point position, double planWidth)
        {
            // The 30 is turned into a plan-relative step: a width of 1500 gives 0.02. The result
            // is kept within 0 to 1, and a width of 0 leaves X unchanged.
            double xNext = planWidth != 0 ? System.Math.Max(System.Math.Min(position.X + NextCoordinatesAbsoluteDelta / planWidth, 1.0), 0.0) : position.X;

            return new Point(xNext, position.Y);
        }

        public static Point GetNextCoordinates(Point position)
        {
            // Only the upper bound of 1 is applied here.
            return new Point(System.Math.Min(position.X + NextCoordinatesRelativeDelta, 1.0), position.Y);
        }
    }
}
