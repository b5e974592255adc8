/*
 * Contract for objects placed by X/Y coordinates on the plan named by IdPlan, with an out-of-plan
 * flag. Position and flag are available both as plain properties and through async accessors.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Position
{
    public interface IPositionnable2D
    {
        bool IsOutOfPlan { get; set; }
        double PositionX { get; set; }
        double PositionY { get; set; }
        string IdPlan
        {
            get;
        }

        /// <summary>
        /// The position is nullable, and setLocalisation defaults to true.
        /// </summary>
        Task SetPositionAsync(Point? position, bool setLocalisation = true);
        Task<Point> GetPositionAsync();
        Task<bool> GetIsOutOfPlanAsync();
    }
}
