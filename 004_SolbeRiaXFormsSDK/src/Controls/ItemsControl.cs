/*
 * A ScrollView builds one view per item of ItemsSource from ItemTemplate and stacks the views in a
 * StackLayout whose orientation follows the scroll orientation. Any change to the template or the
 * source rebuilds everything through Populate. When the source raises CollectionChanged, pure
 * additions to an already built list are inserted in place, and every other change triggers a full
 * rebuild. With IsVisibleLoadingEnabled, building waits until the control is visible, and
 * OnPropertyChanged rebuilds it each time IsVisible turns true. _list is the shared stack that
 * these methods add to, scroll within and measure.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls
{
    public class ItemsControl : ScrollView
    {
        /// <summary>
        /// Any new template, including null, rebuilds all item views through Populate.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(ItemsControl),
            propertyChanged: ItemTemplateHasChanged);

        /// <summary>
        /// Moves the CollectionChanged subscription from the old source to the new one and then
        /// rebuilds, so only the current source drives this control.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(ItemsControl),
            propertyChanged: ItemSourceHasChanged);

        /// <summary>
        /// Defaults to 6 and is pushed into the current stack without a rebuild.
        /// </summary>
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(
            nameof(Spacing),
            typeof(double),
            typeof(ItemsControl),
            6d,
            propertyChanged: SpacingHasChanged);

        /// <summary>
        /// When true, every collection change notification scrolls to the end, whether the change
        /// added, removed or reset items.
        /// </summary>
        public static readonly BindableProperty ScrollToNewElementProperty = BindableProperty.Create(
            nameof(ScrollToNewElement),
            typeof(bool),
            typeof(ItemsControl),
            false);

        /// <summary>
        /// When true, Populate leaves Content empty while the control is hidden, and the build
        /// happens once IsVisible becomes true.
        /// </summary>
        public static readonly BindableProperty IsVisibleLoadingEnabledProperty = BindableProperty.Create(
            nameof(IsVisibleLoadingEnabled),
            typeof(bool),
            typeof(ItemsControl),
            false);

        public bool IsVisibleLoadingEnabled
        {
            get => (bool)GetValue(IsVisibleLoadingEnabledProperty);
            set => SetValue(IsVisibleLoadingEnabledProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        public bool ScrollToNewElement
        {
            get => (bool)GetValue(ScrollToNewElementProperty);
            set => SetValue(ScrollToNewElementProperty, value);
        }

        /// <summary>
        /// Null until the first Populate that gets past its checks. It is replaced by each full
        /// build and keeps the last built stack even when a later Populate returns early with
        /// Content cleared.
        /// </summary>
        private StackLayout _list;

        private static void ItemTemplateHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ItemsControl list)
                list.Populate();
        }

        private static void ItemSourceHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ItemsControl list)
            {
                if (oldValue != null)
                {
                    if (oldValue is INotifyCollectionChanged observable)
                        observable.CollectionChanged -= list.OnCollectionChanged;
                }

                if (newValue != null)
                {
                    if (newValue is INotifyCollectionChanged observable)
                        observable.CollectionChanged += list.OnCollectionChanged; 
                }

                list.Populate();
            }
        }

        private static void SpacingHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A stack that does not exist yet takes Spacing when Populate creates it.
            if (bindable is ItemsControl list && newValue is double spacing)
            {
                var element = list._list;

                if (element != null)
                    element.Spacing = spacing;
            }
        }
        
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The incremental path is taken only for additions with no OldItems onto a non-empty
            // built list. For example, adding one item to a 3-item collection gives
            // NewStartingIndex 3, which is appended. Reset, Remove, Replace, Move, or a first item
            // into an empty list all rebuild.
            if(e.NewItems != null && e.NewItems.Count > 0 && _list != null && _list.Children.Count > 0 && e.OldItems == null)
                AddItems(e.NewItems, e.NewStartingIndex);
            else
                Populate();

            if(ScrollToNewElement)
                ScrollToLastElement();
        }
        
        /// <summary>
        /// An index of -1 or less appends and any other index inserts. A selector picks the
        /// template per item with a null container, and a ViewCell is unwrapped to its View.
        /// </summary>
        private void AddItem(object viewModel, int index = -1)
        {
            if (ItemTemplate == null)
                return;
            
            var template = ItemTemplate;
            var templateSelector = template as DataTemplateSelector;

            if (templateSelector != null)
                template = templateSelector.SelectTemplate(viewModel, null);

            var itemTemplate = template.CreateContent();

            if (!(itemTemplate is View) && !(itemTemplate is ViewCell))
                throw new Exception("Invalid visual object content");

            View view = itemTemplate is View ? itemTemplate as View : ((ViewCell)itemTemplate).View;

            view.BindingContext = viewModel;

            if(index < 0)
                _list.Children.Add(view);
            else
                _list.Children.Insert(index, view);
        }

        /// <summary>
        /// When the start equals the child count, the items are appended. Otherwise they are
        /// inserted at consecutive positions so their order is kept: starting at 1 with two items
        /// inserts them at 1 and 2.
        /// </summary>
        private void AddItems(IList items, int startingIndex)
        {
            if (startingIndex == _list.Children.Count)
            {
                foreach (var item in items)
                    AddItem(item, -1);
            }
            else
            {
                var index = startingIndex;
                foreach (var item in items)
                {
                    AddItem(item, index);
                    index++;
                }
            }
        }

        /// <summary>
        /// Clears Content first so that an early return leaves the control empty. A Horizontal
        /// scroll orientation gives a horizontal stack, and any other value gives a vertical one.
        /// Content is assigned only after every item view has been added.
        /// </summary>
        private void Populate()
        {
            Content = null;

            if (ItemsSource == null || ItemTemplate == null || (IsVisibleLoadingEnabled && !IsVisible))
                return;

            var orientation = Orientation == ScrollOrientation.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical;

            _list = new StackLayout { Orientation = orientation, Spacing = Spacing };

            foreach (var item in ItemsSource)
                AddItem(item);

            Content = _list;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Orientation changes are applied to the existing stack in place instead of rebuilding
            // it.
            if (propertyName == OrientationProperty.PropertyName && _list != null)
            {
                var orientation = Orientation == ScrollOrientation.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical;
                _list.Orientation = orientation;
            }

            // Runs on every transition to visible, so hiding and showing the control rebuilds all
            // items again.
            if (IsVisibleLoadingEnabled && propertyName == IsVisibleProperty.PropertyName && IsVisible)
                Populate();
        }

        public void ScrollToLastElement()
        {
            if(_list != null)
            {
                // The scroll is queued on the main thread and not awaited, so this method returns
                // before scrolling starts.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ScrollToAsync(_list, ScrollToPosition.End, true);
                });
            }
        }

        public async Task ScrollToElement(int position)
        {
            // Only the upper bound of position is checked. The matching child is centred.
            if (_list != null && _list.Children.Count - 1 >= position)
                await ScrollToAsync(_list.Children[position], ScrollToPosition.Center, true);
        }

        public double GetItemPositionX(int itemIndex)
        {
            // Returns the child's X within the stack when the index passes IndexInRange.
            if(_list != null && _list.Children.Any() && _list.Children.IndexInRange(itemIndex))
                return _list.Children.ElementAt(itemIndex).X;
            
            // Falls back to half the stack width, or half the control width when there is no
            // stack. For example, a control 300 wide with no stack returns 150.
            return (_list?.Width ?? Width) / 2;
        }
    }
}
