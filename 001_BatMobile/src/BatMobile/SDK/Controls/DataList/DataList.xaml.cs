/*
 * A Xamarin.Forms list control that copies a bound item list into its own DisplayedItems
 * collection, builds column wrappers and grid column widths from a bound column list, and sorts
 * the displayed rows by one column. When ItemsSource or Columns is replaced, or an observable one
 * changes its contents, the handlers are moved to the new collection, the data is rebuilt and any
 * active sort is applied again. SortCommand moves a column to its next sort state, resets the
 * other columns and reorders the rows. DisplayedItems is refilled in place, so anything bound to
 * it keeps the same collection instance.
 */
using BatMobile.SDK.Controls.DataList;
using BatMobile.SDK.Controls;
using SolbeRia.PCL.SDK.Observable;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.DataList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataList : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(DataList), null, BindingMode.OneWay, null, OnItemsSourceChanged, null, null, null);
        public static readonly BindableProperty ColumnsProperty = BindableProperty.Create("Columns", typeof(IEnumerable<DataListColumn>), typeof(DataList), null, BindingMode.OneWay, null, OnColumnsChanged, null, null, null);
        /// <summary>
        /// OneWayToSource: the control owns this collection and pushes it out to the binding source
        /// rather than reading one in.
        /// </summary>
        public static readonly BindableProperty DisplayedItemsProperty = BindableProperty.Create("DisplayedItems", typeof(ObservableCollectionExtended<object>), typeof(DataList), null, BindingMode.OneWayToSource, null, null, null, null, null);
        public static readonly BindableProperty ListVisibleProperty = BindableProperty.Create("ListVisible", typeof(bool), typeof(DataList), true, BindingMode.OneWay, null, null, null, null, null);

        public bool ListVisible
        {
            get { return (bool)GetValue(ListVisibleProperty); }
            set { SetValue(ListVisibleProperty, value); }
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ObservableCollectionExtended<object> DisplayedItems
        {
            get { return (ObservableCollectionExtended<object>)GetValue(DisplayedItemsProperty); }
            set { SetValue(DisplayedItemsProperty, value); }
        }

        public IList<DataListColumn> Columns
        {
            get { return (IList<DataListColumn>)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        /// <summary>
        /// Each column is wrapped together with its position in Columns.
        /// </summary>
        public ObservableCollectionExtended<InternalDataListColumn> InternalColumns { get; set; }

        /// <summary>
        /// Holds one definition per column, in Columns order. Column_CurrentColumnDefinitionChanged
        /// relies on this order to find a column's width by index.
        /// </summary>
        public ColumnDefinitionCollection ColumnDefinitions { get; set; }

        public Command<DataListColumn> SortCommand { get; set; }

        public DataList()
        {
            // Because DisplayedItems is OneWayToSource, assigning it here makes this instance the
            // one pushed to any source that is bound later.
            DisplayedItems = new ObservableCollectionExtended<object>();
            InternalColumns = new ObservableCollectionExtended<InternalDataListColumn>();
            ColumnDefinitions = new ColumnDefinitionCollection();
            SortCommand = new Command<DataListColumn>(UpdateColumnSort);

            InitializeComponent();
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DataList dataList)
            {
                // Detaching from the old collection stops a replaced list from still triggering
                // refreshes of this control.
                if (oldValue != null && oldValue is INotifyCollectionChanged oldINCC)
                    oldINCC.CollectionChanged -= dataList.OnItemsSourceCollectionChanged;

                if (newValue != null && newValue is INotifyCollectionChanged newINCC)
                    newINCC.CollectionChanged += dataList.OnItemsSourceCollectionChanged;

                // Copy first, then sort: SortList reorders whatever is currently in
                // DisplayedItems.
                dataList.UpdateDisplayedItems();
                dataList.SortIfNeeded();
            }
        }

        /// <summary>
        /// With no source argument, the rows are reloaded from ItemsSource in its own order, and a
        /// null ItemsSource leaves the list empty. With a source, the rows are replaced by that
        /// already-sorted list.
        /// </summary>
        private void UpdateDisplayedItems(IEnumerable<object> source = null)
        {
            DisplayedItems.Clear();
            if (source == null)
            {
                if (ItemsSource != null)
                    DisplayedItems.AddRange(ItemsSource.Cast<object>());
            }
            else
            {
                DisplayedItems.AddRange(source);
            }
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any collection change, even a single add, rebuilds the whole list and sorts it
            // again.
            UpdateDisplayedItems();
            SortIfNeeded();
        }

        private static void OnColumnsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DataList dataList)
            {
                if (oldValue != null && oldValue is INotifyCollectionChanged oldINCC)
                    oldINCC.CollectionChanged -= dataList.OnColumnsCollectionChanged;

                if (newValue != null && newValue is INotifyCollectionChanged newINCC)
                    newINCC.CollectionChanged += dataList.OnColumnsCollectionChanged;

                dataList.OnColumnsChanged();
            }
        }

        private void OnColumnsChanged()
        {
            // When Columns becomes null, nothing is cleared, so the previous wrappers and widths
            // stay in place.
            if (Columns != null)
            {
                InternalColumns.Clear();
                // IndexOf returns the first matching element, so a column listed twice gets the
                // same index in both wrappers.
                InternalColumns.AddRange(Columns.Select(dc => new InternalDataListColumn(dc, Columns.IndexOf(dc))));
                foreach (InternalDataListColumn c in InternalColumns)
                {
                    c.Column.CurrentColumnDefinitionChanged += Column_CurrentColumnDefinitionChanged;
                }

                ColumnDefinitions.Clear();
                foreach (DataListColumn dlc in Columns)
                {
                    ColumnDefinitions.Add(new ColumnDefinition { Width = dlc.CurrentDefinition.Width });
                }
            }
        }

        private void Column_CurrentColumnDefinitionChanged(object sender, System.EventArgs e)
        {
            // Events from columns that are no longer in Columns are ignored. The index lines up
            // with ColumnDefinitions because both are built in Columns order.
            if (sender is DataListColumn dlc && Columns != null && Columns.Contains(dlc))
            {
                var index = Columns.IndexOf(dlc);
                ColumnDefinitions.ElementAt(index).Width = dlc.CurrentDefinition.Width;
            }
        }

        private void OnColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnColumnsChanged();
            SortIfNeeded();
        }

        private void SortIfNeeded()
        {
            // Only the first column with an active sort state is applied. For example, if the
            // second and fourth columns are both marked, the second one decides the order.
            if (Columns != null && Columns.Any(c => c.SortState != DataListColumnSortState.None))
            {
                var column = Columns.First(c => c.SortState != DataListColumnSortState.None);
                SortList(column);

            }
        }

        private void UpdateColumnSort(DataListColumn column)
        {
            if (column.CanSort)
            {
                // Columns are compared by Id, so every column except the tapped one loses its sort
                // state.
                foreach (InternalDataListColumn c in InternalColumns)
                {
                    if (c.Column.Id != column.Id)
                    {
                        c.Column.SortState = DataListColumnSortState.None;
                    }
                }

                // The states cycle None → Ascending → Descending → Ascending. Tapping a column
                // never returns it to None.
                switch (column.SortState)
                {
                    case DataListColumnSortState.None:
                        column.SortState = DataListColumnSortState.Ascending;
                        break;
                    case DataListColumnSortState.Ascending:
                        column.SortState = DataListColumnSortState.Descending;
                        break;
                    case DataListColumnSortState.Descending:
                        column.SortState = DataListColumnSortState.Ascending;
                        break;
                }

                SortList(column);
            }
        }

        private void SortList(DataListColumn column)
        {
            List<object> list = new List<object>();
            if (column.SortState == DataListColumnSortState.Ascending)
            {
                // ToList materializes the sorted rows before UpdateDisplayedItems clears
                // DisplayedItems, so the query does not read an emptied collection. The secondary
                // key is always ascending, even when the primary sort is descending.
                list = DisplayedItems.OrderBy(x => column.GetValueToSort(x)).ThenBy(x => column.GetValueToSortThenBy(x)).ToList();
            }
            else if (column.SortState == DataListColumnSortState.Descending)
            {
                list = DisplayedItems.OrderByDescending(x => column.GetValueToSort(x)).ThenBy(x => column.GetValueToSortThenBy(x)).ToList();
            }
            UpdateDisplayedItems(list);
        }
    }
}
