/*
 * Groups selector items under one value: its selection is derived, true while any child is
 * selected, and applying a selection pushes it to every child.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq;

namespace BatMobile.SDK.Controls
{
    public class SelectorItems : SelectorItem
    {
        public IEnumerable<SelectorItem> Items { get; set; }
 
        public override bool IsSelected => Items.Any(si => si.IsSelected);

        public SelectorItems(object value, IEnumerable<SelectorItem> items) : base(value)
        {
            Items = new List<SelectorItem>(items);
        }

        public override void ApplySelection(bool selection)
        {
            Items.ForEach(i => i.ApplySelection(selection));
            
            OnPropertyChanged(nameof(IsSelected));
        }

        /// <summary>
        /// Call this after a child changes on its own, because children don't notify the group.
        /// </summary>
        public void UpdateSelectionStatus() => OnPropertyChanged(nameof(IsSelected));
    }
}
