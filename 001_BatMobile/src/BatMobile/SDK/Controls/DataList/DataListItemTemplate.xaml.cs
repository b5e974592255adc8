/*
 * Presents one list row whose columns are built from a bindable set of column descriptors, each
 * wrapped in a ContextualInternalColumn tied to the row's binding context. Replacing ItemsSource
 * moves the collection-changed subscription to the new collection and rebuilds the wrappers, and
 * later changes to that collection rebuild them again. A binding context change points the
 * existing wrappers at the new context. If that context is IItemRefreshable, its ItemRefreshed
 * event makes every child of itemGrid re-bind.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SolbeRia.PCL.SDK.Observable;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.DataList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataListItemTemplate : ContentView
    {
        /// <summary>
        /// Registered without a change callback, so setting it starts no rebuild in this class.
        /// </summary>
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(
            "ColumnDefinitions",
            typeof(ColumnDefinitionCollection),
            typeof(DataListItemTemplate));

        public ColumnDefinitionCollection ColumnDefinitions
        {
            get
            {
                return (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty);
            }

            set
            {
                SetValue(ColumnDefinitionsProperty, value);
            }
        }

        /// <summary>
        /// The change callback keeps the collection subscription and the wrapper list in step with
        /// whichever enumerable is current.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            "ItemsSource",
            typeof(IEnumerable<InternalDataListColumn>),
            typeof(DataListItemTemplate),
            propertyChanged: OnItemsSourceChanged);

        public IEnumerable<InternalDataListColumn> ItemsSource
        {
            get
            {
                return (IEnumerable<InternalDataListColumn>)GetValue(ItemsSourceProperty);
            }

            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        private IItemRefreshable _refreshableItem;
        /// <summary>
        /// Becomes true once a refreshable context has been subscribed, so a later one can first
        /// detach the previous handler; it never returns to false.
        /// </summary>
        private bool _contextChanged = false;

        public ObservableCollectionExtended<ContextualInternalColumn> ContextualInternalColumns { get; set; }

        public DataListItemTemplate()
        {
            ContextualInternalColumns = new ObservableCollectionExtended<ContextualInternalColumn>();

            InitializeComponent();
        }

        /// <summary>
        /// Detaching from the old value stops a replaced collection from still rebuilding this row;
        /// a source without INotifyCollectionChanged is read only here.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DataListItemTemplate item)
            {
                if (oldValue != null)
                {
                    if (oldValue is INotifyCollectionChanged oldCollection)
                    {
                        oldCollection.CollectionChanged -= item.OnColumnsCollectionChanged;
                    }
                }

                if (newValue != null)
                {
                    if (newValue is INotifyCollectionChanged newCollection)
                    {
                        newCollection.CollectionChanged += item.OnColumnsCollectionChanged;
                    }
                }

                // If the new value is null, OnColumnsChanged returns early and the previous
                // wrappers stay.
                item.OnColumnsChanged();
            }
        }

        private void OnColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnColumnsChanged();
        }

        private void OnColumnsChanged()
        {
            if (ItemsSource != null)
            {
                // Any collection change, even one added column, clears and rebuilds the whole
                // list; three descriptors yield three wrappers sharing one context.
                ContextualInternalColumns.Clear();
                ContextualInternalColumns.AddRange(ItemsSource.Select(idlc => new ContextualInternalColumn(BindingContext, idlc)));
            }
        }

        private void RefreshableItem_ItemRefreshed(object sender, EventArgs e)
        {
            foreach (var item in itemGrid.Children)
            {
                var context = item.BindingContext;

                // Clearing and then restoring the same object forces each child's bindings to
                // re-evaluate, which assigning the identical context alone would not do.
                item.BindingContext = null;
                item.BindingContext = context;
            }
        }

        /// <summary>
        /// Updates the existing wrappers in place rather than recreating them from ItemsSource.
        /// </summary>
        private void ResetColumnsBindingContext()
        {
            foreach (var column in ContextualInternalColumns)
            {
                column.ResetContext(BindingContext);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context that is not IItemRefreshable leaves the earlier subscription and
            // _refreshableItem unchanged.
            if (BindingContext is IItemRefreshable context)
            {
                if (_contextChanged)
                {
                    _refreshableItem.ItemRefreshed -= RefreshableItem_ItemRefreshed;
                }

                _contextChanged = true;
                _refreshableItem = context;
                context.ItemRefreshed += RefreshableItem_ItemRefreshed;
            }

            // Runs on every context change, including a change to null.
            ResetColumnsBindingContext();
        }
    }
}
