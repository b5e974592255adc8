/*
 * Keeps a layout of views in step with a bound observable collection of reserve item view models,
 * and shows or hides each item by whether its document position lies inside the visible bounds.
 * Replacing the collection property rebuilds the layout from the new collection and moves the
 * change subscription to it. Later adds and removes add or drop single views, each built from
 * ItemTemplate with its item as binding context. UpdateVisibleDefects overrides the base class and
 * uses its GetVisibleBounds.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using BatMobile.Site.Reserve.Item;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Plan.Reserves
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DefectsLayer : DefectsLayerBase
	{
        /// <summary>
        /// Yields null whenever BindingContext is not a PlanViewModel.
        /// </summary>
        public PlanViewModel PlanViewModel => BindingContext as PlanViewModel;

        #region Bindable properties
        public ObservableCollection<ReserveItemViewModel> DefectsItems
        {
            get => (ObservableCollection<ReserveItemViewModel>) GetValue(DefectsItemsProperty);
            set => SetValue(DefectsItemsProperty, value);
        }

        /// <summary>
        /// The callback fires only when the whole collection is replaced; changes inside the
        /// collection reach the layer through its CollectionChanged subscription instead.
        /// </summary>
        public static readonly BindableProperty DefectsItemsProperty =
            BindableProperty.Create(nameof(DefectsItems), typeof(ObservableCollection<ReserveItemViewModel>),
                typeof(DefectsLayer), propertyChanged: OnDefectsCollectionChanged);
        #endregion

        public DefectsLayer()
		{
			InitializeComponent();
		}

        private static void OnDefectsCollectionChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var defectsLayer = bindable as DefectsLayer;
            if (defectsLayer != null)
            {
                // Existing views are dropped first. The new collection is subscribed before its
                // current items are added, and the old collection is unsubscribed afterwards so
                // its later changes no longer touch this layer.
                defectsLayer.mainLayout.Children.Clear();
                if (newValue is ObservableCollection<ReserveItemViewModel> newObservableCollection)
                {
                    newObservableCollection.CollectionChanged += defectsLayer.OnDefectsChanged;
                    foreach (var item in newObservableCollection)
                        defectsLayer.AddPastille(item);
                }
                if (oldValue is ObservableCollection<ReserveItemViewModel> oldObservableCollection)
                    oldObservableCollection.CollectionChanged -= defectsLayer.OnDefectsChanged;
            }
        }

        private void OnDefectsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset all layer
            if (e.Action.Equals(NotifyCollectionChangedAction.Reset))
            {
                // Reset only clears the views and does not read the collection again.
                mainLayout.Children.Clear();
            }
            else
            {
                // Add items
                if (e.NewItems != null)
                    foreach (var newItem in e.NewItems.OfType<ReserveItemViewModel>())
                    {
                        AddPastille(newItem);

                        // A newly added item is shown even if it lies outside the visible bounds,
                        // until the next UpdateVisibleDefects call.
                        if (!newItem.IsVisible)
                            newItem.IsVisible = true;
                    }

                // Remove items
                if (e.OldItems != null)
                    foreach (var oldItem in e.OldItems.OfType<ReserveItemViewModel>())
                        RemovePastille(oldItem);
            }
        }
        
        #region Reserves management
        private void AddPastille(ReserveItemViewModel vm)
        {
            try
            {
                // With no ItemTemplate nothing is added. Any exception is swallowed, including
                // template content that is neither a View nor a ViewCell, so the item simply gets
                // no view.
                if (ItemTemplate != null)
                {
                    var content = ItemTemplate.CreateContent();
                    if ((!(content is View)) && (!(content is ViewCell)))
                        throw new Exception("Invalid visual object content");
                    View view = content is View ? content as View : ((ViewCell) content).View;
                    view.BindingContext = vm;
                    mainLayout.Children.Add(view);
                }
            }
            catch{ }
        }
        
        private void RemovePastille(ReserveItemViewModel vm)
        {
            try
            {
                // Only the first view bound to this item is removed, so an item added twice keeps
                // one view.
                var toRemove = mainLayout.Children.FirstOrDefault(child => child.BindingContext.Equals(vm));
                if (toRemove != null)
                    mainLayout.Children.Remove(toRemove);
            }
            catch { }
        }
        #endregion
        
        protected override void UpdateVisibleDefects()
        {
            if (DefectsItems != null)
            {
                Rectangle visibleBounds = GetVisibleBounds();
                // With visible bounds at (0,0) sized 100×100, an item at DocumentX 50, DocumentY
                // 120 falls outside and is hidden.
                var visibleItems = DefectsItems.Where(i => visibleBounds.Contains(new Point(i.DocumentX, i.DocumentY))).ToList();
                // IsVisible is written only when it differs from the wanted state, which avoids
                // redundant property changes.
                foreach (var item in DefectsItems)
                {
                    // Display
                    if (visibleItems.Contains(item) && !item.IsVisible)
                        item.IsVisible = true;
                    // Hide
                    else if (!visibleItems.Contains(item) && item.IsVisible)
                        item.IsVisible = false;
                }            
            }
        }
	}
}
