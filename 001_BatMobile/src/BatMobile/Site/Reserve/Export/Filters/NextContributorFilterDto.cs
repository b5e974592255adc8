/*
 * Filter holding the selected next-contributor states. The constructor copies them into a new list
 * and turns a null input into an empty list, so NextContributor is not null right after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BatMobile.Export.Filters;
using BatMobile.Site.Reserve.Forms.LegacyFields.Fix;

namespace BatMobile.Site.Reserve.Export.Filters
{
    [Serializable]
    public class NextContributorFilterDto : FilterBase
    {
        public List<NextContributorState> NextContributor { get; set; }

        public NextContributorFilterDto(IEnumerable<NextContributorState> states)
        {
            NextContributor = states?.ToList() ?? new List<NextContributorState>();
        }
    }
}
