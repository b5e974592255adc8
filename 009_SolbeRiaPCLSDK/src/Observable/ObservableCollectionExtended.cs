using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace SolbeRia.PCL.SDK.Observable
{
    /// <summary>
    /// Observable collection that can add a range of items with a single notification.
    /// </summary>
    /// <typeparam name="T">Type of the items.</typeparam>
    public class ObservableCollectionExtended<T> : ObservableCollection<T>
    {
        public ObservableCollectionExtended()
        {
        }

        public ObservableCollectionExtended(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// Adds the items at the end and raises one Add notification holding all of them.
        /// </summary>
        /// <param name="items">Items to add.</param>
        public void AddRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            var added = items.ToList();
            if (added.Count == 0) return;

            int startIndex = Count;
            foreach (var item in added)
                Items.Add(item);

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, startIndex));
        }
    }
}
