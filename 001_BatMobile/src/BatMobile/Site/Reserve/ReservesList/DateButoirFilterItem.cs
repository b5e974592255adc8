/*
 * A date filter entry that also stores the deadline mode it stands for, next to the base label and
 * value.
 */
using BatMobile.SDK.Controls.Filters;
using BatMobile.Site.Reserve.Base;

namespace BatMobile.Site.Reserve.ReservesList
{
    public class DateButoirFilterItem : DateFilterItem
    {
        public DateButoirModes Mode { get; set; }

        public DateButoirFilterItem(DateButoirModes mode, string label, string value) : base(label, value)
        {
            Mode = mode;
        }
    }
}
