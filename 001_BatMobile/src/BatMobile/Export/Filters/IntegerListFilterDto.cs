/*
 * A serializable export filter holding a list of integers, copied into a new list from the given
 * sequence when it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Export.Filters
{
    [Serializable]
    public class IntegerListFilterDto : FilterBase
    {
        public List<int> Items { get; set; }

        public IntegerListFilterDto(IEnumerable<int> items)
            : base()
        {
            Items = items.ToList();
        }
    }
}
