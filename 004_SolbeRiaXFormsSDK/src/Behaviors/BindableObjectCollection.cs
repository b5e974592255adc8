using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolbeRia.XForms.SDK.Behaviors
{
    /// <summary>
    /// Collection of bindable objects that supports INotifyCollectionChanged
    /// </summary>
    [Preserve(AllMembers = true)]
    public class BindableObjectCollection : BindableObject, IList<BindableObject>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        
        /// <summary>
        /// Duplicates and nulls are accepted; no type is enforced at this level.
        /// </summary>
        private readonly List<BindableObject> Items = new List<BindableObject>();

        /// <summary>
        /// Count of items
        /// </summary>
        public int Count
        {
            get
            {
                return Items.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Getter and setter of item for current index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public BindableObject this[int index]
        {
            get
            {
                return Items[index];
            }
            set
            {
                // The old item is read first so the Replace event can report it; a bad index
                // throws before anything changes or is raised.
                var bindableObject = Items[index];
                Items[index] = value;
                this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, bindableObject, index));
            }
        }

        /// <summary>
        /// Return index of item if exists
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int IndexOf(BindableObject item)
        {
            return Items.IndexOf(item);
        }

        /// <summary>
        /// Insert event for item
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert(int index, BindableObject item)
        {
            // Every event is raised synchronously after the list is updated, so handlers already
            // see the new state.
            Items.Insert(index, item);
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        /// <summary>
        /// Remove event for item
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            // Reading through the indexer throws on a bad index before the list is touched.
            var bindableObject = this[index];
            Items.RemoveAt(index);
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, bindableObject, index));
        }

        /// <summary>
        /// Add event for item in collection
        /// </summary>
        /// <param name="item"></param>
        public void Add(BindableObject item)
        {
            Items.Add(item);
            // Index is Count - 1 after the add, e.g. the first item is reported at 0.
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, this.Count - 1));
        }

        /// <summary>
        /// Clear event for all collection items
        /// </summary>
        public void Clear()
        {
            Items.Clear();
            // Reset carries no items, so listeners have to rescan the whole collection.
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// return bool if the collection contained item with selected bindable
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(BindableObject item)
        {
            return Items.Contains(item);
        }

        /// <summary>
        /// Copies the items to an array
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(BindableObject[] array, int arrayIndex)
        {
            Items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removed bindable object from collection
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(BindableObject item)
        {
            // The index is taken before removal because afterwards IndexOf would return -1; both
            // calls act on the first matching occurrence.
            int index = this.IndexOf(item);
            bool result = Items.Remove(item);
            // No event is raised when the item was not present.
            if (result)
            {
                this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            }
            return result;
        }

        public IEnumerator<BindableObject> GetEnumerator()
        {
            // Enumerates the live list; changing the collection during a foreach makes the
            // enumerator throw.
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
