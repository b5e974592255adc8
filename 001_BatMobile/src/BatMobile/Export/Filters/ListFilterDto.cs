/*
 * A serializable export filter holding a list of strings, copied into a new list from the given
 * sequence when it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Export.Filters
{
    [Serializable]
    public class ListFilterDto : FilterBase
    {
        public List<string> Items { get; set; }

        public ListFilterDto(IEnumerable<string> items)
            : base()
        {
            Items = items.ToList();
        }
    }
}
