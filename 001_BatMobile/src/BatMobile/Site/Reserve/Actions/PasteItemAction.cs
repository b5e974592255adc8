/*
 * Pairs an item of any type, held as object, with a point; the class performs no paste itself.
 */
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Actions
{
    public class PasteItemAction
    {
        public object Item { get; set; }
        public Point Coordinates { get; set; }

        public PasteItemAction(object item, Point coordinates) : base()
        {
            Coordinates = coordinates;
            Item = item;
        }
    }
}
