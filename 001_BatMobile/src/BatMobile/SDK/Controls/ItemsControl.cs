/*
 * A scroll view that builds one view per item of ItemsSource from ItemTemplate and stacks the
 * views in a StackLayout. The stack's orientation follows the scroll orientation. Changing the
 * template or the source rebuilds the whole stack through Populate. If the source raises
 * collection-change events, pure additions to a non-empty stack are inserted in place, and any
 * other change rebuilds. Spacing and orientation changes go straight to the existing stack. When
 * IsVisibleLoadingEnabled is set, building waits until the control is visible.
 */
namespace BatMobile.SDK.Controls
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Threading.Tasks;

    using SolbeRia.XForms.SDK.Converters;
    using SolbeRia.XForms.SDK.Utils;

    using Xamarin.Forms;

    public class ItemsControl : ScrollView, ISeparatable
    {
        /// <summary>
        /// Holds the generated item views. It is null until the first successful build, and each
        /// build replaces it with a new stack. A Populate call that skips building does not reset
        /// it, so it can still refer to the last built stack while Content is null.
        /// </summary>
        private StackLayout _list = null;

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), null, BindingMode.OneWay, null, ItemTemplateHasChanged, null, null, null);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), null, BindingMode.OneWay, null, ItemSourceHasChanged, null, null, null);
        /// <summary>
        /// The default of 6 is copied into each new stack, and later changes are pushed to the
        /// current stack.
        /// </summary>
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create("Spacing", typeof(double), typeof(ItemsControl), (double)6, BindingMode.OneWay, null, SpacingHasChanged, null, null, null);
        public static readonly BindableProperty ScrollToNewElementProperty = BindableProperty.Create("ScrollToNewElement", typeof(bool), typeof(ItemsControl), false, BindingMode.OneWay, null);
        /// <summary>
        /// When true, Populate builds nothing while the control is hidden, and becoming visible
        /// triggers a build.
        /// </summary>
        public static readonly BindableProperty IsVisibleLoadingEnabledProperty = BindableProperty.Create("IsVisibleLoadingEnabled", typeof(bool), typeof(ItemsControl), false, BindingMode.OneWay, null);

        public bool IsVisibleLoadingEnabled
        {
            set { SetValue(IsVisibleLoadingEnabledProperty, value); }
            get { return (bool)GetValue(IsVisibleLoadingEnabledProperty); }
        }

        public DataTemplate ItemTemplate
        {
            set { SetValue(ItemTemplateProperty, value); }
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
        }

        public IEnumerable ItemsSource
        {
            set { SetValue(ItemsSourceProperty, value); }
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
        }

        public double Spacing
        {
            set { SetValue(SpacingProperty, value); }
            get { return (double)GetValue(SpacingProperty); }
        }

        public bool ScrollToNewElement
        {
            set { SetValue(ScrollToNewElementProperty, value); }
            get { return (bool)GetValue(ScrollToNewElementProperty); }
        }

        private static void ItemTemplateHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as ItemsControl;
            if (control != null)
            {
                control.Populate();
            }
        }

        private static void ItemSourceHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as ItemsControl;
            if (control != null)
            {
                // Unhooking the old source stops a replaced collection from still driving this
                // control's children.
                if (oldValue != null)
                {
                    var oldObservableCollection = oldValue as INotifyCollectionChanged;
                    if (oldObservableCollection != null)
                    {
                        oldObservableCollection.CollectionChanged -= control.OnCollectionChanged;
                    }
                }

                if (newValue != null)
                {
                    var newObservableCollection = newValue as INotifyCollectionChanged;
                    if (newObservableCollection != null)
                    {
                        newObservableCollection.CollectionChanged += control.OnCollectionChanged;
                    }
                }

                control.Populate();
            }
        }

        private static void SpacingHasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as ItemsControl;
            if (control != null)
            {
                // Before the first build there is no stack, so the new value is picked up when
                // Populate creates one from Spacing.
                if (newValue is double && control._list != null)
                {
                    control._list.Spacing = ((double)newValue);
                }
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions with no removed items, into a stack that already has children, take
            // the incremental path. Removals, replacements, moves, resets and additions to an
            // empty stack all rebuild. For example, adding one item to a three-child stack appends
            // it, while removing one rebuilds everything.
            if (e.NewItems != null && e.NewItems.Count > 0 && _list != null && _list.Children.Count > 0 && e.OldItems == null)
            {
                AddItems(e.NewItems, e.NewStartingIndex);
            }
            else
            {
                Populate();
            }

            // This runs after either path, so a full rebuild also scrolls to the end.
            if (ScrollToNewElement)
            {
                ScrollToLastElement();
            }
        }

        /// <summary>
        /// A negative index appends the view; any other index inserts it there, shifting later
        /// children.
        /// </summary>
        private void AddItem(object viewModel, int index = -1)
        {

            if (ItemTemplate != null)
            {
                var template = ItemTemplate;
                var selector = template as DataTemplateSelector;

                if (selector != null)
                {
                    // A selector chooses a concrete template for each item, so items can differ in
                    // layout.
                    template = selector.SelectTemplate(viewModel, null);
                }

                object viewObject = template.CreateContent();

                // Templates written for list cells produce a ViewCell, whose inner View is used.
                // Any other content type is rejected.
                if (!(viewObject is View) && !(viewObject is ViewCell))
                {
                    throw new Exception("Invalid visual object content");
                }

                View view = viewObject is View ? viewObject as View : ((ViewCell)viewObject).View;

                // The binding context is set before the view joins the stack.
                view.BindingContext = viewModel;

                if (index < 0)
                {
                    _list.Children.Add(view);
                }
                else
                {
                    _list.Children.Insert(index, view);
                }
            }
        }

        private void AddItems(IList items, int startingIndex)
        {
            // With three children and a starting index of 3, the items are appended. With a
            // starting index of 1 and two items, they go to positions 1 and 2 and keep their
            // order.
            if (startingIndex == _list.Children.Count)
            {
                foreach (object item in items) AddItem(item);
            }
            else
            {
                var currentIndex = startingIndex;
                foreach (object item in items)
                {
                    AddItem(item, currentIndex);
                    currentIndex++;
                }
            }
        }

        private void Populate()
        {
            // Clearing first means a failed precondition leaves the control empty rather than
            // showing a stale list.
            Content = null;

            if (ItemsSource != null && ItemTemplate != null && (!IsVisibleLoadingEnabled || IsVisible))
            {
                // A horizontal scroll gives a horizontal stack; any other scroll orientation gives
                // a vertical one.
                StackOrientation orientation = Orientation == ScrollOrientation.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical;

                _list = new StackLayout
                {
                    Orientation = orientation,
                    Spacing = Spacing
                };

                foreach (object item in ItemsSource) AddItem(item);

                // The stack is assigned as content only after all its children are added.
                Content = _list;
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // An orientation change is mirrored on the existing stack without rebuilding it.
            if (propertyName == ScrollView.OrientationProperty.PropertyName)
            {
                if (_list != null)
                {
                    StackOrientation orientation = Orientation == ScrollOrientation.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical;
                    _list.Orientation = orientation;
                }
            }

            // Only becoming visible triggers a build here. Hiding the control leaves the built
            // stack in place.
            if (IsVisibleLoadingEnabled && propertyName == VisualElement.IsVisibleProperty.PropertyName && IsVisible)
            {
                Populate();
            }
        }

        /// <summary>
        /// The raw source is exposed as the items to separate, not the generated views.
        /// </summary>
        public IEnumerable GetSeparatableItems() => ItemsSource;

        public void ScrollToLastElement()
        {
            if (_list != null)
            {
                // The scroll is queued on the main thread and not awaited, so this returns before
                // scrolling finishes.
                Device.BeginInvokeOnMainThread(async () => await ScrollToAsync(_list, ScrollToPosition.End, true));
            }
        }

        public async Task ScrollToElement(int position)
        {
            // A position past the last child does nothing; otherwise that child is centred in
            // view.
            if (_list != null && _list.Children.Count - 1 >= position)
            {
                await ScrollToAsync(_list.Children[position], ScrollToPosition.Center, true);
            }
        }

        public double GetItemPositionX(int itemIndex)
        {
            // With no children, or an index that IndexInRange rejects, the result is half the
            // stack's width. For example, a width of 300 gives 150.
            if (_list.Children.Any() && _list.Children.IndexInRange(itemIndex))
            {
                return _list.Children.ElementAt(itemIndex).X;
            }
            else return (double)(_list.Width / 2);
        }
    }
}
