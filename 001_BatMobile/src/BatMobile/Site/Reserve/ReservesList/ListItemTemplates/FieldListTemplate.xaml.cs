/*
 * Shows one column's value for one reserve item in a list and tints the label when that field is
 * highlighted. Bindings set Column and Reserve. Each change to either clears the cached value
 * helper and raises change notices for Value and LabelBackgroundColor, so the bound labels read
 * them again. A change to Reserve also moves this view's subscription to the new item's
 * HighlightedFields collection, so later edits to the highlight set repaint the background.
 */
using System;
using System.Collections.Specialized;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Linq;

using BatMobile.Site.Reserve.Forms.Values;
using BatMobile.Site.Reserve.Item;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.XForms.SDK.Controls.Buttons;
using BatMobile.SDK.Controls;

namespace BatMobile.Site.Reserve.ReservesList.ListItemTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FieldListTemplate : ContentView
    {
        /// <summary>
        /// A new column can mean a different field, so its callback drops the cached helper before
        /// the getters run again.
        /// </summary>
        public static readonly BindableProperty ColumnProperty =
            BindableProperty.Create(
                nameof(Column),
                typeof(ReservesListColumnViewModel),
                typeof(FieldListTemplate),
                propertyChanged: ValueToChange,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Besides the shared reset, this callback moves the HighlightedFields subscription from
        /// the old item to the new one.
        /// </summary>
        public static readonly BindableProperty ReserveProperty =
            BindableProperty.Create(
                nameof(Reserve),
                typeof(ReserveItemViewModel),
                typeof(FieldListTemplate),
                propertyChanged: ReserveValueToChange,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// No change callback is set, so assigning SearchingWord raises no notice for Value or
        /// LabelBackgroundColor here.
        /// </summary>
        public static readonly BindableProperty SearchingWordProperty =
            BindableProperty.Create(
                nameof(SearchingWord),
                typeof(string),
                typeof(FieldListTemplate),
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Null means the helper is built on the next read of Value; ValueToChange sets it back to
        /// null whenever Column or Reserve changes.
        /// </summary>
        private IReserveFieldValueHelper _helper;

        public string SearchingWord
        {
            
            get => (string)GetValue(SearchingWordProperty);
            set => SetValue(SearchingWordProperty, value);
        }

        public ReservesListColumnViewModel Column
        {
            
            get => (ReservesListColumnViewModel)GetValue(ColumnProperty);
            set => SetValue(ColumnProperty, value);
        }

        public ReserveItemViewModel Reserve
        {
            get => (ReserveItemViewModel)GetValue(ReserveProperty);
            set => SetValue(ReserveProperty, value);
        }

        /// <summary>
        /// Computed on every read and never stored; it stays an empty string until both Column and
        /// Reserve are set.
        /// </summary>
        public string Value
        {
            get
            {
                if (Column != null && Reserve != null)
                {
                    // The helper is built from the column's field the first time it is needed after
                    // Column or Reserve is set, and reused on later reads.
                    _helper = _helper ?? ReserveValueHelperFactory.GetHelper(Column.Field);
                    
                    var v = _helper.ValueToString(Reserve.Model);

                    return v;
                }
                return String.Empty;
            }
        }

        public Color LabelBackgroundColor
        {
            get
            {
                if (Column != null && Reserve != null)
                {
                    _helper = _helper ?? ReserveValueHelperFactory.GetHelper(Column.Field);
                    
                    // The label is tinted only while the item's HighlightedFields contains this
                    // column's field; otherwise it is transparent.
                    return Reserve.HighlightedFields.Contains(Column.Field) ? ReserveItemViewModel.HighlightColor : Color.Transparent;
                }
                return Color.Transparent;
            }
        }

        public FieldListTemplate()
        {
            InitializeComponent();
        }

        static void ValueToChange(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is FieldListTemplate f)
            {
                // Cleared before the notices below, so a getter the binding runs in response
                // builds its helper from the current Column.
                f._helper = null;
                f.OnPropertyChanged(nameof(Value));
                f.OnPropertyChanged(nameof(LabelBackgroundColor));
            }
        }

        static void ReserveValueToChange(BindableObject bindable, object oldValue, object newValue)
        {
            // Runs the shared reset first, so any Reserve change, including to null, also
            // refreshes both computed properties.
            ValueToChange(bindable, oldValue, newValue);
            if (bindable is FieldListTemplate f)
            {
                // Unsubscribing the old item keeps a reused template from repainting for an item
                // it no longer shows.
                if (oldValue is ReserveItemViewModel oldReseve)
                {
                    oldReseve.HighlightedFields.CollectionChanged -= f.HighlightedFields_CollectionChanged;
                }

                if (newValue is ReserveItemViewModel newReseve)
                {
                    newReseve.HighlightedFields.CollectionChanged += f.HighlightedFields_CollectionChanged;
                }
            }
        }

        private void HighlightedFields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the background is raised here; Value does not read HighlightedFields.
            OnPropertyChanged(nameof(LabelBackgroundColor));
        }
    }
}
