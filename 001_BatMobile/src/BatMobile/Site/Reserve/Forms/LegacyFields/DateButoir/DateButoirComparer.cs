/*
 * Orders deadline values by date, and only when both hold the no-date marker does it fall back to
 * comparing their modes.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir
{
    public class DateButoirComparer : IComparer<DateButoirValue>
    {
        public int Compare(DateButoirValue d1, DateButoirValue d2)
        {
            int result = Comparer<System.DateTime>.Default.Compare(d1.DateButoir, d2.DateButoir);

            // Two undated values would otherwise always tie, so the text form of each mode decides
            // their order.
            if (result == 0 && d1.DateButoir == ApplicationServices.NO_DATE_SELECTED)
                result = Comparer<string>.Default.Compare(d1.DateButoirMode.ValueToString(), d2.DateButoirMode.ValueToString());
            return result;
        }


    }
}
