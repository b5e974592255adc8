/*
 * Keeps View as the subset of an observable Source that passes Filter, and keeps Count matching
 * View's size. InitAsync first builds View off the calling thread and then marks the object
 * initialized. After that, each Source change is split into items to add and items to remove,
 * those are applied through PerformAddAndRemove, and the source's event is raised again. Changing
 * the filter, a Reset or Refresh rebuilds View by comparing it against Source.
 */
namespace BatMobile.SDK.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading.Tasks;
    using SolbeRia.PCL.SDK.Observable;
    using SolbeRia.XForms.SDK.Utils;

    /// <summary>
    /// Live, filtered view of Source. View and Count follow changes to Source only after InitAsync
    /// has run. As an INotifyCollectionChanged (what a bound list or layout listens to) it tells of
    /// the View's changes.
    /// </summary>
    public class CollectionViewSource<T> : ObservableObject, IEnumerable<T>, INotifyCollectionChanged
    {
        /// <summary>
        /// Set only through Source, which moves the CollectionChanged subscription from the old
        /// collection to the new one.
        /// </summary>
        private ObservableCollection<T> _source;

        private ObservableCollectionExtended<T> _view = new ObservableCollectionExtended<T>();

        private Predicate<T> _filter;

        /// <summary>
        /// False until InitAsync finishes, and while false every Source change is ignored.
        /// Replacing a non-null Source sets it back to false.
        /// </summary>
        private bool _isInitialized = false;

        public CollectionViewSource(ObservableCollection<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            this.Init(source);
        }

        public CollectionViewSource(ObservableCollection<T> source, Predicate<T> filter)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // A null filter is rejected here, though the Filter property accepts null, which means
            // every item matches.
            this._filter = filter ?? throw new ArgumentNullException(nameof(filter));
            this.Init(source);
        }

        /// <summary>
        /// Raised after View has been updated, carrying the source collection's sender and event
        /// args rather than View's own changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Listeners added through the interface go onto View's own event, so they see View's adds
        /// and removes instead of the source's.
        /// </summary>
        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
        {
            add => this._view.CollectionChanged += value;
            remove => this._view.CollectionChanged -= value;
        }

        public ObservableCollection<T> Source
        {
            get
            {
                return this._source;
            }

            set
            {
                // Assigning the same collection again does nothing, so the handler is never
                // attached twice.
                if (this._source == value)
                {
                    return;
                }

                if (this._source != null)
                {
                    this._source.CollectionChanged -= this.SourceOnCollectionChanged;
                    this._isInitialized = false;
                }

                this._source = value;
                if (this._source != null)
                {
                    this._source.CollectionChanged += this.SourceOnCollectionChanged;
                }
            }
        }

        public Predicate<T> Filter
        {
            get
            {
                return this._filter;
            }

            set
            {
                if (this._filter == value)
                {
                    return;
                }

                this._filter = value;
                // Rebuilds View at once, even before InitAsync, because EnsureView does not check
                // the initialized flag.
                this.OnFilterChanged();
            }
        }

        public virtual ObservableCollectionExtended<T> View
        {
            get
            {
                return this._view;
            }

            private set
            {
                this._view = value;
                this.OnPropertyChanged(nameof(this.View));
            }
        }

        public int Count => this._view == null ? 0 : this._view.Count;

        private void Init(ObservableCollection<T> source)
        {
            this.Source = source;
        }

        private void SourceOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!this._isInitialized)
            {
                return;
            }

            var addItems = new List<T>();
            var removeItems = new List<T>();
            // Replace drops every old item and adds back only the new items that pass the filter.
            // Remove drops old items whether they matched or not. Move has no case, so View is
            // left as it is, but the event is still raised again.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newItem in e.NewItems.Cast<T>().Where(this.MatchFilter))
                    {
                        addItems.Add(newItem);
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                        removeItems.AddRange(e.OldItems.Cast<T>());
                        foreach (var newItem in e.NewItems.Cast<T>().Where(this.MatchFilter))
                        {
                            addItems.Add(newItem);
                        }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in e.OldItems.Cast<T>())
                    {
                        removeItems.Add(oldItem);
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.EnsureView();
                    break;
            }

            this.PerformAddAndRemove(addItems, removeItems);

            this.CollectionChanged?.Invoke(sender, e);
        }

        private void OnFilterChanged()
        {
            this.EnsureView();
        }

        /// <summary>
        /// Compares View with Source: with Source {a,b,c}, a filter that rejects b and View {a,b},
        /// it gives toAdd {c} and toRemove {b}. Contains uses equality, so each pass checks every
        /// item of one list against every item of the other.
        /// </summary>
        private void EnsureView()
        {
            // fill
            var toAdd =
                this.Source
                    .Where(this.MatchFilter)
                    .Where(item => !this._view.Contains(item))
                    .ToList();

            // empty
            var toRemove = this._view
                .Where(x => !this.Source.Contains(x) || !this.MatchFilter(x))
                .ToList();
            this.PerformAddAndRemove(toAdd, toRemove);
        }

        private async Task EnsureViewAsync()
        {
            var toAdd = new List<T>();
            var toRemove = new List<T>();

            // Both lists are built on a thread-pool thread, and View is changed only after the
            // await returns to the caller's context.
            await Task.Run(() =>
                {
                    // fill
                    toAdd.AddRange(
                        this.Source
                            .Where(this.MatchFilter)
                            .Where(item => !this._view.Contains(item))
                            .ToList());

                    // empty
                    toRemove.AddRange(this._view
                        .Where(x => !this.Source.Contains(x) || !this.MatchFilter(x))
                        .ToList());
                });

            this.PerformAddAndRemove(toAdd, toRemove);
        }

        /// <summary>
        /// Adds come before removes, and Count is raised as changed after each step.
        /// </summary>
        private void PerformAddAndRemove(IList<T> toAdd, IList<T> toRemove)
        {
            this.View.AddRange(toAdd);
            this.OnPropertyChanged(nameof(this.Count));
            foreach (var item in toRemove)
            {
                this.View.Remove(item);
            }

            this.OnPropertyChanged(nameof(this.Count));
        }

        private bool MatchFilter(T obj)
        {
            // With no filter, every item passes.
            return this.Filter == null || this.Filter(obj);
        }

        public async Task InitAsync()
        {
            await this.EnsureViewAsync();
            // The flag is set only after the first build, so Source changes made during that build
            // are not applied to View.
            this._isInitialized = true;
        }

        public void Refresh()
        {
            // Clearing first makes EnsureView add every matching Source item again, so View is
            // rebuilt from nothing.
            this.View.Clear();
            this.EnsureView();
            this.OnPropertyChanged(nameof(this.View));
        }

        public void SetFilter(Predicate<T> filter)
        {
            this.Filter = filter;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates the filtered View, not Source.
            return this.View.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
           return this.GetEnumerator();
        }
    }
}
