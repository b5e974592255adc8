/*
 * Pairs a positionable item with a point; both stay settable after construction, and the class
 * moves nothing itself.
 */
using BatMobile.Site.Reserve.Position;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Actions
{
    public class MoveItemAction
    {
        public IPositionnable2D Item { get; set; }
        public Point Coordinates { get; set; }

        public MoveItemAction(IPositionnable2D item, Point coordinates)
        {
            Item = item;
            Coordinates = coordinates;
        }
    }
}
