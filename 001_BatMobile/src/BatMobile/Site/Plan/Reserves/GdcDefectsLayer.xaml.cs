/*
 * Shows one view per item of a bound observable collection, built from ItemTemplate and placed in
 * mainLayout. When a bound collection is replaced, or the collection resets, the layout is emptied
 * and a clear counter goes up. New items are added in batches of ten, with a 50 ms wait before
 * each batch, and a run stops once the counter has changed since it began. Removed items lose the
 * first child bound to an equal item. UpdateVisibleDefects shows or hides each child by whether
 * its item's document point lies inside GetVisibleBounds.
 */
using BatMobile.Site.GrillesCotation;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using MoreLinq.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Plan.Reserves
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GdcDefectsLayer : DefectsLayerBase
    {
        #region properties

        public BienViewModel BienViewModel => BindingContext as BienViewModel;

        public ObservableCollection<PositionnableItemViewModel> DefectsItems
        {
            get => (ObservableCollection<PositionnableItemViewModel>)GetValue(DefectsItemsProperty);
            set => SetValue(DefectsItemsProperty, value);
        }

        #endregion

        public GdcDefectsLayer()
        {
            InitializeComponent();
        }

        #region bindable properties

        /// <summary>
        /// The default value is null and the binding is one-way; OnDefectsCollectionChanged handles
        /// each swap of the collection instance.
        /// </summary>
        public static readonly BindableProperty DefectsItemsProperty = BindableProperty.Create(nameof(DefectsItems), typeof(ObservableCollection<PositionnableItemViewModel>), typeof(GdcDefectsLayer), null, BindingMode.OneWay, null, OnDefectsCollectionChanged);

        private static void OnDefectsCollectionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is GdcDefectsLayer layer)
            {
                if (oldValue is ObservableCollection<PositionnableItemViewModel> oldCollection)
                {
                    // Clearing bumps _clearCount, so any batch run still adding items from the old
                    // collection stops at its next wait.
                    layer.ClearDefects();
                    oldCollection.CollectionChanged -= layer.OnDefectsChanged;
                }
                if (newValue is ObservableCollection<PositionnableItemViewModel> newCollection)
                {
                    // The collection is copied with ToList and the add runs without being awaited;
                    // later edits reach the layer through OnDefectsChanged.
                    _ = layer.AddPastilles(newCollection.ToList());
                    newCollection.CollectionChanged += layer.OnDefectsChanged;
                }
            }
        }

        #endregion

        /// <summary>
        /// Acts as a generation number that each AddPastilles run compares against the value it
        /// captured at its start.
        /// </summary>
        private int _clearCount;

        private void ClearDefects()
        {
            _clearCount++;
            mainLayout.Children.Clear();
        }

        private void OnDefectsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset event carries no item lists, so the whole layout is emptied instead of
            // matching items one by one.
            if (e.Action.Equals(NotifyCollectionChangedAction.Reset))
            {
                ClearDefects();
                return;
            }

            if (e.NewItems is not null)
            {
                // A Replace event fills both lists: the new views appear only after at least one
                // 50 ms wait, while the old ones are removed at once.
                _ = AddPastilles(e.NewItems.OfType<PositionnableItemViewModel>().ToList());
            }
            if (e.OldItems is not null)
            {
                RemovePastilles(e.OldItems.OfType<PositionnableItemViewModel>().ToList());
            }
        }

        private async Task AddPastilles(IEnumerable<PositionnableItemViewModel> items)
        {
            var batches = items.Batch(10);
            // Example: 25 items form batches of 10, 10 and 5. If a clear happens during the second
            // wait, the captured 3 no longer matches 4, so the run returns after adding only the
            // first batch.
            var clearCount = _clearCount;

            foreach (var batch in batches)
            {
                await Task.Delay(50);
                if (clearCount != _clearCount)
                    return;
                foreach (var item in batch)
                {
                    AddPastille(item);
                }
            }
        }

        private void RemovePastilles(IEnumerable<PositionnableItemViewModel> items)
        {
            foreach (var item in items)
            {
                RemovePastille(item);
            }
        }

        private void AddPastille(PositionnableItemViewModel vm)
        {
            try
            {
                // With no template set, the item is skipped and no view is added.
                if (ItemTemplate is not null)
                {
                    var content = ItemTemplate.CreateContent();
                    if (!(content is View) && !(content is ViewCell))
                        throw new Exception("Invalid visual object content");

                    // A ViewCell is unwrapped so that its inner View goes into the layout.
                    var view = content is View view2 ? view2 : ((ViewCell)content).View;
                    view.BindingContext = vm;
                    mainLayout.Children.Add(view);
                }
            }
            catch { }
        }

        private void RemovePastille(PositionnableItemViewModel vm)
        {
            try
            {
                // Matching uses Equals, so only the first child bound to an equal item is removed.
                var views = mainLayout.Children.FirstOrDefault(child => child.BindingContext.Equals(vm));
                if (views is not null)
                    mainLayout.Children.Remove(views);
            }
            catch { }
        }

        protected override void UpdateVisibleDefects()
        {
            if (DefectsItems is not null)
            {
                var bounds = GetVisibleBounds();
                // An item counts as visible when the point (DocumentX, DocumentY) lies inside the
                // current visible bounds.
                var visibleItems = DefectsItems.Where(i => bounds.Contains(new Point(i.DocumentX, i.DocumentY))).ToList();

                var allItems = DefectsItems;

                foreach (var item in allItems)
                {
                    // Here a child is matched to its item by reference, not by Equals.
                    var child = mainLayout.Children.FirstOrDefault(child => child.BindingContext == item);
                    if (child is not null)
                    {
                        // IsVisible is only written when it has to change, so children that are
                        // already in the right state are left alone.
                        if (visibleItems.Contains(item) && !child.IsVisible)
                        {
                            child.IsVisible = true;
                        }
                        else if (!visibleItems.Contains(item) && child.IsVisible)
                        {
                            child.IsVisible = false;
                        }
                    }
                }
            }
        }
    }
}
