/*
 * A serializable export filter holding an integer range as Min and Max, stored exactly as they are
 * passed to the constructor.
 */
using System;

namespace BatMobile.Export.Filters
{
    [Serializable]
    public class IntegerRangeFilterDto : FilterBase
    {
        public int Min { get; set; }
        public int Max { get; set; }

        public IntegerRangeFilterDto(int min, int max)
            : base()
        {
            Min = min;
            Max = max;
        }
    }
}
