/*
 * Holds one batch of items to be renumbered, together with the two keys that choose their counter.
 * The synchronizer sends a blank NumerotationId to the site-wide counter, and otherwise uses
 * ParentId and NumerotationId to pick a per-plan counter.
 */
namespace BatMobile.Site.Numerotations
{
    using System.Collections;
    using System.Collections.Generic;

    public class ItemsToNumber
    {
        #region Properties 

        protected List<IUniqueNumber> _items; 

        public string NumerotationId { get; protected set; } 

        public string ParentId { get; protected set; } 

        public IEnumerable<IUniqueNumber> Items => _items; 

        #endregion Properties 

        #region Constructors 

        public ItemsToNumber(string numerotationId, string parentId, IEnumerable<IUniqueNumber> items)
        {
            NumerotationId = numerotationId;
            ParentId = parentId;
            // The items are copied into a new list, so later changes to the caller's collection do
            // not alter Items.
            _items = new List<IUniqueNumber>(items);
        }
        #endregion Constructors
    }
}
