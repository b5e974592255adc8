/*
 * Shows a set of tab pages stacked in one grid cell, with only the current page visible, and a
 * header strip whose position indicator slides under the current tab. Items added to
 * TabbedPageItems get swipe and property-change subscriptions through weak handlers, and every
 * collection change rebuilds the grid from the enabled items. A tap, a swipe or a direct ChangeTab
 * call sets CurrentTab. Its change callback then hides the old page, fades in the new one, raises
 * TabChanged and moves the indicator. Subscriptions are removed when the lifecycle effect reports
 * Unloaded.
 */
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.Interactive;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.TabbedView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedView : ContentView
    {
        public ObservableCollection<TabbedPageItem> TabbedPageItems { get; set; }

        /// <summary>
        /// Evaluated on every read, so it reflects each item's IsEnabled at enumeration time.
        /// Bindings learn of changes through the notifications raised in
        /// TabbedPageItems_CollectionChanged and ItemPropertyChanged.
        /// </summary>
        public System.Collections.Generic.IEnumerable<TabbedPageItem> EnabledTabbedPageItems =>
            TabbedPageItems.Where(item => item.IsEnabled);

        /// <summary>
        /// The string "CurrentTab" must match the CLR property name for bindings and change
        /// notifications to line up.
        /// </summary>
        public static readonly BindableProperty CurrentTabProperty = BindableProperty.Create(
                "CurrentTab",
                typeof(TabbedPageItem),
                typeof(TabbedView),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: CurrentTabChanged);

        public TabbedPageItem CurrentTab
        {
            get => (TabbedPageItem)this.GetValue(CurrentTabProperty);
            set => this.SetValue(CurrentTabProperty, value);
        }

        public event EventHandler TabChanged;

        /// <summary>
        /// A tap passes the tapped item to ChangeTab through this command.
        /// </summary>
        public MutexAsyncCommand<TabbedPageItem> TabTappedCommand { get; private set; }

        public static readonly BindableProperty HeaderColorProperty = BindableProperty.Create(
                nameof(HeaderColor),
                typeof(Color),
                typeof(TabbedView),
                Color.White,
                defaultBindingMode: BindingMode.OneWay);

        public Color HeaderColor
        {
            get => (Color)this.GetValue(HeaderColorProperty);
            set => this.SetValue(HeaderColorProperty, value);
        }

        public static readonly BindableProperty HeaderTextColorProperty = BindableProperty.Create(
                nameof(HeaderTextColor),
                typeof(Color),
                typeof(TabbedView),
                Color.Black,
                defaultBindingMode: BindingMode.OneWay);

        public Color HeaderTextColor
        {
            get => (Color)this.GetValue(HeaderTextColorProperty);
            set => this.SetValue(HeaderTextColorProperty, value);
        }

        /// <summary>
        /// The wrappers are kept in fields so the same delegate instance can be unsubscribed later;
        /// a freshly created wrapper would not match the subscribed one.
        /// </summary>
        private WeakEventHandler<System.Collections.Specialized.NotifyCollectionChangedEventArgs> _tabbedPageItemsCollectionChangedHandler;
        private WeakEventHandler<SwipeEventArgs> _tabbedPageItemSwipeChangedHandler;
        private WeakEventHandler<PropertyChangedEventArgs> _tabbedPageItemPropertyChangedHandler;

        public TabbedView()
        {
            TabbedPageItems = new ObservableCollection<TabbedPageItem>();
            _tabbedPageItemsCollectionChangedHandler = new WeakEventHandler<System.Collections.Specialized.NotifyCollectionChangedEventArgs>(TabbedPageItems_CollectionChanged);
            // Subscribing here means any items added after this line go through
            // TabbedPageItems_CollectionChanged and get their per-item handlers attached.
            TabbedPageItems.CollectionChanged += _tabbedPageItemsCollectionChangedHandler.Handler;

            TabTappedCommand = new MutexAsyncCommand<TabbedPageItem>(newPage => ChangeTab(newPage));
            // Both item handlers must exist before the first item is added, because
            // TabbedPageItems_CollectionChanged attaches them.
            _tabbedPageItemPropertyChangedHandler = new WeakEventHandler<PropertyChangedEventArgs>(ItemPropertyChanged);
            _tabbedPageItemSwipeChangedHandler = new WeakEventHandler<SwipeEventArgs>(OnSwipeChanged);
            InitializeComponent();
        }

        /// <summary>
        /// The new tab's opacity is set to 0 before it is made visible, so the unawaited FadeTo
        /// animates it from 0 to 1. TabChanged fires only when both old and new values are
        /// non-null, so the first selection from null does not raise it, and neither does clearing
        /// to null.
        /// </summary>
        private static void CurrentTabChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is TabbedView tabs && tabs.TabbedPageItems != null)
            {
                if (oldValue is TabbedPageItem oldTab)
                {
                    oldTab.IsSelected = false;
                    oldTab.IsVisible = false;
                }
                if (newValue is TabbedPageItem newTab)
                {
                    newTab.Opacity = 0;
                    newTab.IsSelected = true;
                    newTab.IsVisible = true;
                    newTab.FadeTo(1);
                }
                if (oldValue != null && newValue != null)
                    tabs.TabChanged?.Invoke(tabs, null);
                tabs.SetIndicatorPosition();
            }
        }

        private void TabbedPageItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(EnabledTabbedPageItems));
            if (e.NewItems != null)
            {
                foreach (TabbedPageItem newItem in e.NewItems)
                {
                    newItem.SwipeChanged += _tabbedPageItemSwipeChangedHandler.Handler;
                    newItem.PropertyChanged += _tabbedPageItemPropertyChangedHandler.Handler;
                }
            }
            if (e.OldItems != null)
            {
                foreach (TabbedPageItem oldItem in e.OldItems)
                {
                    oldItem.SwipeChanged -= _tabbedPageItemSwipeChangedHandler.Handler;
                    oldItem.PropertyChanged -= _tabbedPageItemPropertyChangedHandler.Handler;
                }
            }
            // The whole grid is rebuilt, even when a single item was added or removed.
            Populate();
        }

        /// <summary>
        /// Each enabled item is added to cell (0,0), so all pages overlap and only the one equal to
        /// CurrentTab is visible and selected. Disabled items are left out entirely. When
        /// CurrentTab is null, every page is hidden.
        /// </summary>
        private void Populate()
        {
            gridContainer.Children.Clear();
            foreach (TabbedPageItem item in EnabledTabbedPageItems)
            {
                bool isVisible = Equals(CurrentTab, item);
                item.IsVisible = isVisible;
                item.IsSelected = isVisible;
                gridContainer.Children.Add(item, 0, 0);
            }
        }

        /// <summary>
        /// Only an IsEnabled change is forwarded, as a change of EnabledTabbedPageItems; the grid
        /// itself is not rebuilt here.
        /// </summary>
        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(TabbedPageItem.IsEnabled))
            {
                OnPropertyChanged(nameof(EnabledTabbedPageItems));
            }
        }

        /// <summary>
        /// A left swipe moves to the next enabled tab and a right swipe to the previous one. At
        /// either end the lookup returns null, and ChangeTab ignores it.
        /// </summary>
        private async void OnSwipeChanged(object sender, SwipeEventArgs e)
        {
            if (e.Direction.Equals(SwipeDirection.Left))
            {
                await ChangeTab( GetNextTab());
                return;
            }
            if (e.Direction.Equals(SwipeDirection.Right))
            {
                await ChangeTab( GetPreviousTab());
            }
        }

        /// <summary>
        /// Example: with items [A enabled, B disabled, C enabled] and A current, index 0, so B is
        /// skipped and C is returned. If CurrentTab is not in the list, IndexOf gives -1 and the
        /// scan starts at 0, returning the first enabled item.
        /// </summary>
        private TabbedPageItem GetNextTab()
        {
            var index = TabbedPageItems.IndexOf(CurrentTab);
            for (int i = index + 1; i < TabbedPageItems.Count; i++)
            {
                if (TabbedPageItems[i].IsEnabled)
                {
                    return TabbedPageItems[i];
                }
            }
            return null;
        }

        private TabbedPageItem GetPreviousTab()
        {
            // If CurrentTab is not found, the loop starts at -2 and returns null at once.
            var index = TabbedPageItems.IndexOf(CurrentTab);
            for (int i = index - 1; i >= 0; i--)
            {
                if (TabbedPageItems[i].IsEnabled)
                {
                    return TabbedPageItems[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The header child is matched by its BindingContext. Its X minus the header's scroll
        /// offset gives the indicator's visible x, and the indicator takes the child's width over
        /// animationLength milliseconds.
        /// </summary>
        private void SetIndicatorPosition(uint animationLength = 200)
        {
            if (tabsNav.Content is StackLayout stackLayout)
            {
                var currentTabPayload = stackLayout.Children.FirstOrDefault(child => child.BindingContext.Equals(CurrentTab));
                if (currentTabPayload != null)
                {
                    var tapCenterXProgess = currentTabPayload.X - tabsNav.ScrollX;
                    var tabWidthProgress = currentTabPayload.Width;
                    positionIndicator.LayoutTo(new Rectangle(tapCenterXProgess, positionIndicator.Y, tabWidthProgress, positionIndicator.Height), animationLength);
                    var pageVisibilityLeft = tabsButtonsContainer.ScrollX;
                    var pageVisibilityRight = pageVisibilityLeft + tabsButtonsContainer.Width;
                    // Example: a tab at x 300 with width 100, a scroll of 0 and a container width
                    // of 350 gives right edge 400 against a visible right of 350, so the container
                    // scrolls by 50. A tab left of the view is scrolled to its own x instead.
                    if (tapCenterXProgess + tabWidthProgress > pageVisibilityRight)
                    {
                        var offset = tapCenterXProgess + tabWidthProgress - pageVisibilityRight;
                        _ = tabsButtonsContainer.ScrollToAsync(tabsButtonsContainer.ScrollX + offset, tabsButtonsContainer.Y, true);
                    }
                    else if (tapCenterXProgess < pageVisibilityLeft)
                    {
                        _ = tabsButtonsContainer.ScrollToAsync(tapCenterXProgess, tabsButtonsContainer.Y, true);
                    }
                }
            }
        }

        private void TabsNav_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ContentSize changes once the header items have been measured, so the indicator is
            // recomputed against their real positions.
            if (e.PropertyName.Equals(nameof(ItemsControl.ContentSize)))
            {
                SetIndicatorPosition();
            }
        }

        /// <summary>
        /// Removes the collection subscription and every item's subscriptions.
        /// </summary>
        private void LifecycleEffect_Unloaded(object sender, EventArgs e)
        {
            TabbedPageItems.CollectionChanged -= _tabbedPageItemsCollectionChangedHandler.Handler;
            foreach (TabbedPageItem tabbedItem in TabbedPageItems)
            {
                tabbedItem.SwipeChanged -= _tabbedPageItemSwipeChangedHandler.Handler;
                tabbedItem.PropertyChanged -= _tabbedPageItemPropertyChangedHandler.Handler;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Runs only while the indicator still has zero width, so once it has been laid out,
            // later resizes do not reposition it here.
            if(TabbedPageItems.Count > 0 && width > 0 && height > 0 && positionIndicator.Width == 0 && CurrentTab != null)
            {
                SetIndicatorPosition();
            }
        }

        /// <summary>
        /// A null page does nothing. Setting CurrentTab runs CurrentTabChanged only when the value
        /// differs, since bindable properties skip the callback for equal values. SelectCommand is
        /// still checked and run even when the same tab is chosen again. CanExecute is asked with
        /// null rather than SelectCommandParameter.
        /// </summary>
        public async Task ChangeTab(TabbedPageItem newPage)
        {
            if (newPage != null)
            {
                DependencyService.Get<IKeyboardService>().HideKeyboard();

                CurrentTab = newPage;

                if (CurrentTab.SelectCommand != null && CurrentTab.SelectCommand.CanExecute(null))
                {
                    await CurrentTab.SelectCommand.ExecuteAsync(CurrentTab.SelectCommandParameter);
                }
            }
        }
    }
}
