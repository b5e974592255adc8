/*
 * Adds a list of guarantees to a list filter. The items go to ListFilterDto, and the guarantees
 * are copied into a new list. A null guarantees sequence makes ToList throw ArgumentNullException.
 */
using System;
using BatMobile.Export.Filters;
using BatMobile.Site.Reserve.OBVOBEX;

namespace BatMobile.Site.Reserve.Export.Filters
{
    [Serializable]
    public class EtapeFilterDto : ListFilterDto
    {
        public System.Collections.Generic.List<Garanties> Garanties { get; set; }
        public EtapeFilterDto(System.Collections.Generic.IEnumerable<string> items, System.Collections.Generic.IEnumerable<Garanties> garanties) : base(items)
        {
            Garanties = System.Linq.Enumerable.ToList(garanties);
        }
    }
}
