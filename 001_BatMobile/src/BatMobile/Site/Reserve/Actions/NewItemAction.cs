/*
 * Wraps a single point; the explicit base() call only runs object's constructor.
 */
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Actions
{
    public class NewItemAction 
    {
        public Point Coordinates { get; set; }
        public NewItemAction( Point coordinates) : base()
        {
            Coordinates = coordinates;
        }
    }
}
