/*
 * Extends the date range filter with a list of deadline modes. The dates go to DateFilterDto, and
 * the modes are copied into a new list, so later changes to the caller's sequence are not seen.
 */
using System;
using BatMobile.Export.Filters;
using BatMobile.Site.Reserve.Base;

namespace BatMobile.Site.Reserve.Export.Filters
{
    /// <summary>
    /// A class containing the filters for a Butoir date.
    /// </summary>
    [Serializable]
    public class DateButoirFilterDto : DateFilterDto
    {
        public System.Collections.Generic.List<DateButoirModes> DateButoirModes { get; set; }
        public DateButoirFilterDto(System.Collections.Generic.IEnumerable<DateButoirModes> dateButoirModes, DateTime startDate, DateTime endDate) : base(startDate, endDate)
        {
            // A null dateButoirModes sequence makes Enumerable.ToList throw ArgumentNullException.
            DateButoirModes = System.Linq.Enumerable.ToList(dateButoirModes);
        }
    }
}
