/*
 * Turns a reserve priority into its wording for display.
 */
namespace BatMobile.Site.Reserve.Base
{
    public static class ReservePriorityExtensions
    {
        /// <summary>
        /// The priority's wording.
        /// </summary>
        public static string ValueToString(this ReservePriority priority)
        {
            switch (priority)
            {
                case ReservePriority.Low:
                    return Wording.Business.priorityLow;
                case ReservePriority.High:
                    return Wording.Business.priorityHigh;
                // Any value other than Low or High, not only the average priority, reads as the
                // average wording.
                default:
                    return Wording.Business.priorityAverage;
            }
        }
    }
}
