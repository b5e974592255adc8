/*
 * Provides the shared state and wiring for an expandable, filterable combo box view; derived
 * controls supply what happens on expansion, text changes and clearing. Each ItemsSource item is
 * wrapped in an ExpandedItemVM and kept in two maps, item to view model and Value string to item.
 * ResetFilter rebuilds the visible InternalItems list from those maps. Replacing ItemsSource, any
 * change event from it, or a new ItemValueBinding runs ResetInternalCollection, which recovers the
 * selection and refilters. Selection keeps one view model marked Selected and copies its Value
 * into Text unless filtering is on, while a PropertyChanged listener re-announces the computed
 * visibility flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.PCL.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    /// <summary>
    /// Derived controls must implement OnExpandedChanged, OnTextChanged and OnClearCommand; the
    /// base calls them from property callbacks and from the filter command.
    /// </summary>
    public abstract class FilterableComboBoxBase : ContentView
    {
        #region Bindable Properties

        /// <summary>
        /// The changing callback detaches from the old collection before the changed callback
        /// attaches to the new one, so only the current source's CollectionChanged event triggers
        /// rebuilds.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(FilterableComboBoxBase),
            default(IEnumerable), propertyChanged: OnItemsSourceChanged, propertyChanging:OnItemsSourceChanging);

        /// <summary>
        /// The lambda routes the change to the abstract instance method OnTextChanged, since a
        /// static callback cannot reference it directly.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(FilterableComboBoxBase),
            "",
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (b, o, n) => (b as FilterableComboBoxBase)?.OnTextChanged(b, o, n));

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            nameof(Placeholder),
            typeof(string),
            typeof(FilterableComboBoxBase),
            string.Empty,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Two-way; every change runs OnSelectedItemChanged, which keeps _selectedInternal and Text
        /// in step with the new value.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem),
            typeof(object),
            typeof(FilterableComboBoxBase),
            "",
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnSelectedItemChanged);

        public static readonly BindableProperty ExpansionHeightProperty = BindableProperty.Create(
            nameof(ExpansionHeight),
            typeof(double),
            typeof(FilterableComboBoxBase),
            -1.0,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ItemBackgroundColorProperty = BindableProperty.Create(
            nameof(ItemBackgroundColor),
            typeof(Color),
            typeof(FilterableComboBoxBase),
            Color.Transparent,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(
            nameof(SelectedBackgroundColor),
            typeof(Color),
            typeof(FilterableComboBoxBase),
            Color.Transparent,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ItemTextColorProperty = BindableProperty.Create(
            nameof(ItemTextColor),
            typeof(Color),
            typeof(FilterableComboBoxBase),
            Color.Black,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty SelectedTextColorProperty = BindableProperty.Create(
            nameof(SelectedTextColor),
            typeof(Color),
            typeof(FilterableComboBoxBase),
            Color.Blue,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty EmphasizedTextColorProperty = BindableProperty.Create(
            nameof(EmphasizedTextColor),
            typeof(Color),
            typeof(FilterableComboBoxBase),
            Color.Black,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty EmphasizedTextStyleProperty = BindableProperty.Create(
            nameof(EmphasizedTextStyle),
            typeof(FontAttributes),
            typeof(FilterableComboBoxBase),
            FontAttributes.Bold,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ItemTextStyleProperty = BindableProperty.Create(
            nameof(ItemTextStyle),
            typeof(FontAttributes),
            typeof(FilterableComboBoxBase),
            FontAttributes.None,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// EntryEnabled is computed from this property and has no bindable property of its own, so
        /// its change is raised by hand here.
        /// </summary>
        public static readonly BindableProperty IsEditableProperty = BindableProperty.Create(
            nameof(IsEditable),
            typeof(bool),
            typeof(FilterableComboBoxBase),
            false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (b, o, n) => (b as FilterableComboBoxBase)?.OnPropertyChanged(nameof(EntryEnabled)));

        /// <summary>
        /// Passes the unboxed old and new values to the derived class's OnExpandedChanged.
        /// </summary>
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(
            nameof(IsExpanded),
            typeof(bool),
            typeof(FilterableComboBoxBase),
            false, 
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (b, o, n) => (b as FilterableComboBoxBase)?.OnExpandedChanged((bool) o, (bool) n));

        /// <summary>
        /// OnIsFilteredChanged re-announces the computed properties that depend on this flag.
        /// </summary>
        public static readonly BindableProperty IsFilteredProperty = BindableProperty.Create(
            nameof(IsFiltered), typeof(bool),
            typeof(FilterableComboBoxBase),
            false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnIsFilteredChanged);

        public static readonly BindableProperty ToggleIconColorProperty = BindableProperty.Create(
            nameof(ToggleIconColor),
            typeof(Color),
            typeof(FilterableComboBoxBase),
            Color.Black,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ToggleBackgroundColorProperty = BindableProperty.Create(
            nameof(ToggleBackgroundColor),
            typeof(Color),
            typeof(FilterableComboBoxBase),
            Color.White,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty FilterIconColorProperty = BindableProperty.Create(
            nameof(FilterIconColor),
            typeof(Color),
            typeof(FilterableComboBoxBase),
            Color.Green,
            defaultBindingMode: BindingMode.TwoWay);
        
        public static readonly BindableProperty ClearIconColorProperty = BindableProperty.Create(
            nameof(ClearIconColor),
            typeof(Color),
            typeof(FilterableComboBoxBase),
            Color.Red,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty EntryReturnTypeProperty = BindableProperty.Create(
            nameof(EntryReturnType),
            typeof(ReturnType),
            typeof(FilterableComboBoxBase),
            ReturnType.Default,
            defaultBindingMode: BindingMode.TwoWay);

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// Computed on each read; for example, enabled, not editable and filtered gives true. Its
        /// change notice comes from the IsEditable, IsFiltered and IsEnabled handlers.
        /// </summary>
        public bool EntryEnabled => IsEnabled && (IsEditable || IsFiltered);

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string) GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        /// <summary>
        /// The listener re-announces this whenever EntryEnabled or IsExpanded changes.
        /// </summary>
        public bool IsFilterButtonVisible => IsExpanded && !EntryEnabled;

        /// <summary>
        /// The listener re-announces this whenever EntryEnabled or Text changes.
        /// </summary>
        public bool IsClearButtonVisible => EntryEnabled && !string.IsNullOrEmpty(Text);

        public ObservableCollectionExtended<ExpandedItemVM> InternalItems => _internalItems;

        /// <summary>
        /// InternalItemsCollectionChanged re-announces this after every add, remove or clear of the
        /// visible list. The comparison with true turns a null result into false.
        /// </summary>
        public bool HasAnyInternalItem => _internalItems?.Any() == true;

        public bool ShowPlaceholder => !IsFiltered && string.IsNullOrEmpty(Text);

        /// <summary>
        /// Raised again from OnIsFilteredChanged, because it follows IsFiltered alone.
        /// </summary>
        public Color TextColor => IsFiltered ? Color.Green : Color.Black;

        public FontAttributes TextStyle => FontAttributes.None;

        public Command ListToggleCommand { get; }
        public Command FilterCommand { get; }
        public Command ClearCommand { get; }
        public Command InputTapCommand { get; }

        /// <summary>
        /// The one view model currently marked Selected, or null. It is cleared on every rebuild
        /// and found again there by equality.
        /// </summary>
        protected ExpandedItemVM _selectedInternal = null;

        /// <summary>
        /// Keys are the source items, plus any selected value that is not in the source. Lookups
        /// use the items' own Equals and GetHashCode, and ResetFilter reads view models through
        /// this map.
        /// </summary>
        protected Dictionary<object, ExpandedItemVM> _internalVmMap = new Dictionary<object, ExpandedItemVM>();
        /// <summary>
        /// Maps each view model's Value back to its item, so a typed Text can be turned into a
        /// selection. When Values repeat, the last item wins.
        /// </summary>
        protected Dictionary<string, object> _internalStringMap = new Dictionary<string, object>();

        /// <summary>
        /// The visible, possibly filtered list; the constructor hooks its CollectionChanged event
        /// to keep HasAnyInternalItem current.
        /// </summary>
        protected ObservableCollectionExtended<ExpandedItemVM> _internalItems = new ObservableCollectionExtended<ExpandedItemVM>();

        public System.Collections.IEnumerable ItemsSource
        {
            get => (System.Collections.IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }
        public bool IsFiltered
        {
            get => (bool)GetValue(IsFilteredProperty);
            // The Text restore below runs only through this CLR setter. A binding that writes
            // IsFilteredProperty goes straight to SetValue and does not reach it.
            set
            {
                var oldValue = IsFiltered;
                SetValue(IsFilteredProperty, value);
                // Only a true-to-false change restores Text, to the selected Value, or to empty
                // when nothing is selected.
                if (value == false && oldValue)
                {
                    //so there should be no label changes
                    Text = _selectedInternal?.Value ?? string.Empty;
                }
            }
        }

        public Color ItemBackgroundColor
        {
            get => (Color)GetValue(ItemBackgroundColorProperty);
            set => SetValue(ItemBackgroundColorProperty, value);
        }
        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }
        public Color ItemTextColor
        {
            get => (Color)GetValue(ItemTextColorProperty);
            set => SetValue(ItemTextColorProperty, value);
        }
        public Color SelectedTextColor
        {
            get => (Color)GetValue(SelectedTextColorProperty);
            set => SetValue(SelectedTextColorProperty, value);
        }
        public Color EmphasizedTextColor
        {
            get => (Color)GetValue(EmphasizedTextColorProperty);
            set => SetValue(EmphasizedTextColorProperty, value);
        }
        public FontAttributes EmphasizedTextStyle
        {
            get => (FontAttributes)GetValue(EmphasizedTextStyleProperty);
            set => SetValue(EmphasizedTextStyleProperty, value);
        }
        public FontAttributes ItemTextStyle
        {
            get => (FontAttributes)GetValue(ItemTextStyleProperty);
            set => SetValue(ItemTextStyleProperty, value);
        }
        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set
            {
                SetValue(IsExpandedProperty, value);
            }
        }
        public double ExpansionHeight
        {
            get => (double)GetValue(ExpansionHeightProperty);
            set => SetValue(ExpansionHeightProperty, value);
        }
        public Color ToggleIconColor
        {
            get => (Color)GetValue(ToggleIconColorProperty);
            set => SetValue(ToggleIconColorProperty, value);
        }
        public Color ToggleBackgroundColor
        {
            get => (Color)GetValue(ToggleBackgroundColorProperty);
            set => SetValue(ToggleBackgroundColorProperty, value);
        }
        public Color FilterIconColor
        {
            get => (Color)GetValue(FilterIconColorProperty);
            set => SetValue(FilterIconColorProperty, value);
        }
        public Color ClearIconColor
        {
            get => (Color)GetValue(ClearIconColorProperty);
            set => SetValue(ClearIconColorProperty, value);
        }
        public ReturnType EntryReturnType
        {
            get => (ReturnType)GetValue(EntryReturnTypeProperty);
            set => SetValue(EntryReturnTypeProperty, value);
        }
        #endregion
        #region Bindable Value Converters

        protected IndirectBinding _itemDisplayBinding;
        /// <summary>
        /// The early return keeps repeated assignments silent. A new display binding is not pushed
        /// into existing view models; only those created afterwards use it.
        /// </summary>
        public IndirectBinding ItemDisplayBinding
        {
            get
            {
                return _itemDisplayBinding;
            }
            set
            {
                if (_itemDisplayBinding == value)
                {
                    return;
                }
                OnPropertyChanging(nameof(ItemDisplayBinding));
                _itemDisplayBinding = value;
                OnPropertyChanged(nameof(ItemDisplayBinding));
            }
        }

        protected IndirectBinding _itemValueBinding;
        /// <summary>
        /// A new value binding rebuilds every view model, because Value keys the string map and
        /// drives filtering.
        /// </summary>
        public IndirectBinding ItemValueBinding
        {
            get
            {
                return _itemValueBinding;
            }
            set
            {
                if (_itemValueBinding == value)
                {
                    return;
                }
                OnPropertyChanging(nameof(ItemValueBinding));
                _itemValueBinding = value;
                // Runs between the changing and changed notices, so listeners see the changed
                // notice after the rebuild.
                OnItemValueBindingChanged();
                OnPropertyChanged(nameof(ItemValueBinding));
            }
        }

        #endregion
        
        /// <summary>
        /// The three commands can run only while IsEnabled, and the listener calls ChangeCanExecute
        /// when IsEnabled flips. InputTapCommand has no condition. Subscribing the listener here
        /// routes every property change of this view through PropertyChangedListener.
        /// </summary>
        public FilterableComboBoxBase()
        {
            ListToggleCommand = new Command(ToggleList, () => IsEnabled);
            FilterCommand = new Command(OnFilterCommand, () => IsEnabled);
            ClearCommand = new Command(OnClearCommand, () => IsEnabled);
            InputTapCommand = new Command(OnInputLayerTap);
            PropertyChanged += PropertyChangedListener;
            _internalItems.CollectionChanged += InternalItemsCollectionChanged;
        }

        /// <summary>
        /// This runs after the parameterless constructor but before any derived constructor body.
        /// Passing true changes IsExpanded from its false default, so the abstract
        /// OnExpandedChanged runs during construction. Passing false changes nothing and raises no
        /// callback.
        /// </summary>
        public FilterableComboBoxBase(bool isExpanded) : this()
        {
            IsExpanded = isExpanded;
        }

        private static void OnIsFilteredChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is FilterableComboBoxBase fcb)
            {
                fcb.OnPropertyChanged(nameof(EntryEnabled));
                fcb.OnPropertyChanged(nameof(TextColor));
            }
        }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is FilterableComboBoxBase fcb)
            {
                // The comparison is by reference, whereas the map lookup below uses Equals. An
                // equal but distinct new value therefore still goes through re-selection.
                if (fcb._selectedInternal?.BindingContext != newValue)
                {
                    // The previous view model is unmarked first, so at most one stays Selected.
                    if(fcb._selectedInternal != null)
                    {
                        fcb._selectedInternal.Selected = false;
                    }

                    // A value found in the map reuses that source item's view model.
                    if (newValue != null && fcb._internalVmMap.TryGetValue(newValue, out var itemvm))
                    {
                        itemvm.Selected = true;
                        fcb._selectedInternal = itemvm;
                    }
                    else if (newValue != null)
                    {
                        // A value that is not in ItemsSource gets its own view model, built the
                        // same way as in ResetInternalCollection. It is added to the item map
                        // only, not to the string map or the visible list, so ResetFilter never
                        // shows it.
                        var item = new ExpandedItemVM(newValue, fcb);
                        if(fcb._itemValueBinding != null)
                        {
                            item.SetBinding(ExpandedItemVM.ValueProperty, fcb._itemValueBinding.GetNewBinding());
                        }
                        else
                        {
                            item.Value = newValue.ToString();
                        }
                        if (fcb._itemDisplayBinding != null)
                        {
                            item.SetBinding(ExpandedItemVM.ContentProperty, fcb._itemDisplayBinding.GetNewBinding());
                        }
                        else if (fcb._itemValueBinding != null)
                        {
                            item.SetBinding(ExpandedItemVM.ContentProperty, fcb._itemValueBinding.GetNewBinding());
                        }
                        else
                        {
                            item.Content = newValue.ToString();
                        }
                        fcb._internalVmMap[newValue] = item;
                        item.Selected = true;
                        fcb._selectedInternal = item;
                    }
                    else
                    {
                        // A null selection leaves nothing selected; the old view model was already
                        // unmarked above.
                        fcb._selectedInternal = null;
                    }
                }

                // Text follows the selection only while not filtering. For example, picking an
                // item whose Value is "Paris" while Text is "Par" sets Text to "Paris". The
                // equality check skips a needless Text write and its OnTextChanged call.
                if(newValue != null)
                {
                    string txtValue = fcb._selectedInternal?.Value ?? newValue?.ToString() ?? string.Empty;
                    if (!fcb.IsFiltered && !txtValue.Equals(fcb.Text))
                    {
                        fcb.Text = txtValue;
                    }
                }
            }
        }

        /// <summary>
        /// Runs before the new value is stored, while the old collection is still known.
        /// </summary>
        private static void OnItemsSourceChanging(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is FilterableComboBoxBase fcb && oldValue is INotifyCollectionChanged oldCollection)
            {
                fcb.UnsubscribeFromCollection(oldCollection);
            }
        }

        /// <summary>
        /// A source that does not implement INotifyCollectionChanged is read once here. Its later
        /// changes go unseen until ItemsSource is assigned again.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var fcb = bindable as FilterableComboBoxBase;
            if (newValue is INotifyCollectionChanged newCollection)
            {
                fcb.SubscribeToCollection(newCollection);
            }
            fcb.ResetInternalCollection();
        }

        private void InternalItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(HasAnyInternalItem));
        }

        /// <summary>
        /// This only enters filter mode and never leaves it. Setting IsFiltered to true skips the
        /// Text restore, and the derived clear hook then runs.
        /// </summary>
        private void OnFilterCommand()
        {
            if (!IsFiltered)
            {
                IsFiltered = true;
                OnClearCommand();
            }
        }

        private void OnItemValueBindingChanged()
        {
            // The rebuild finds _selectedInternal again, so Text below takes the Value produced by
            // the new binding.
            ResetInternalCollection();
            if(_selectedInternal != null)
            {
                Text = _selectedInternal.Value;
            }
        }

        protected abstract void OnExpandedChanged(bool oldValue, bool newValue);

        protected abstract void OnTextChanged(BindableObject bindable, object oldValue, object newValue);

        protected abstract void OnClearCommand();

        /// <summary>
        /// Unlike ToggleList, a tap flips expansion without refreshing the list or leaving filter
        /// mode.
        /// </summary>
        private void OnInputLayerTap()
        {
            IsExpanded = !IsExpanded;
        }


        private void SubscribeToCollection(INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += OnItemsSourceCollectionChanged;
        }

        private void UnsubscribeFromCollection(INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= OnItemsSourceCollectionChanged;
        }

        /// <summary>
        /// Any change, whether add, remove, move or reset, rebuilds every view model, so the cost
        /// grows with the whole source.
        /// </summary>
        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResetInternalCollection();
        }

        /// <summary>
        /// Rebuilds every item view model from ItemsSource. The old view models are disposed first,
        /// so none of them stays bound after the maps are cleared. The selection is then found
        /// again: by equality, or failing that by the current Text.
        /// </summary>
        private void ResetInternalCollection()
        {
            foreach(var item in _internalVmMap.Values)
            {
                item.Dispose();
            }
            _selectedInternal = null;
            _internalVmMap.Clear();
            _internalStringMap.Clear();
            _internalItems.Clear();
            // A null ItemsSource acts as an empty one, leaving the maps and visible list empty.
            IEnumerable<object> items = ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();
            foreach (var item in items)
            {
                var minItem = new ExpandedItemVM(item, this);
                if (_itemValueBinding != null)
                {
                    minItem.SetBinding(ExpandedItemVM.ValueProperty, _itemValueBinding.GetNewBinding());
                }
                else
                {
                    minItem.Value = item.ToString();
                }
                if (_itemDisplayBinding != null)
                {
                    minItem.SetBinding(ExpandedItemVM.ContentProperty, _itemDisplayBinding.GetNewBinding());
                }
                else if(_itemValueBinding != null)
                {
                    minItem.SetBinding(ExpandedItemVM.ContentProperty, _itemValueBinding.GetNewBinding());
                }
                else
                {
                    minItem.Content = item.ToString();
                }

                // This compares with Equals, as the map lookups do, so an equal but distinct object
                // counts as the selected item.
                if (Equals(item, SelectedItem))
                {
                    _selectedInternal = minItem;
                    minItem.Selected = true;
                }

                DebugHelper.Assert(!_internalVmMap.ContainsKey(item), "An FCBs ItemsSource should be deduplicated");
                DebugHelper.Assert(item != null, "Trying to add null object to FCB");
                // The indexer keeps the last of several equal items instead of throwing as Add
                // would. A null item, however, makes the dictionary throw ArgumentNullException.
                _internalVmMap[item] = minItem;

                DebugHelper.Assert(minItem.Value != null, "Trying to add null to content to FCB");
                // Dictionary keys cannot be null, so an item with a null Value is left out of the
                // string map.
                if (minItem.Value != null)
                {
                    _internalStringMap[minItem.Value] = item;
                }
            }

            // This recovers a selection from text. For example, with no SelectedItem, Text "Red"
            // and an item whose Value is "Red", that item becomes SelectedItem and
            // OnSelectedItemChanged marks it.
            if ((SelectedItem == null || !_internalVmMap.Keys.Contains(SelectedItem)) && !string.IsNullOrEmpty(Text) && _internalStringMap.TryGetValue(Text, out var selected))
            {
                SelectedItem = selected;
            }

            // The visible list is refilled from the new view models with the current Text.
            ResetFilter();
        }

        private void PropertyChangedListener(object sender, PropertyChangedEventArgs e)
        {
            // Commands only re-query CanExecute when told to, so all three are refreshed here.
            if (e.PropertyName.Equals(nameof(IsEnabled)))
            {
                OnPropertyChanged(nameof(EntryEnabled));
                ListToggleCommand.ChangeCanExecute();
                FilterCommand.ChangeCanExecute();
                ClearCommand.ChangeCanExecute();
            }
            if (e.PropertyName.Equals(nameof(EntryEnabled)) || e.PropertyName.Equals(nameof(IsExpanded)))
            {
                OnPropertyChanged(nameof(IsFilterButtonVisible));
            }
            if (e.PropertyName.Equals(nameof(EntryEnabled)) || e.PropertyName.Equals(nameof(Text)))
            {
                OnPropertyChanged(nameof(IsClearButtonVisible));
            }
        }

        /// <summary>
        /// Rebuilds the visible list in ItemsSource order, or as the matching subset sorted by
        /// Value when text filtering applies.
        /// </summary>
        protected virtual void ResetFilter(bool forceCompleteMatch = false)
        {
            _internalItems.Clear();

            string txt = Text; //Because it's a dependency property, so calling it many times is expensive
            // Deferred query: the map is read when AddRange enumerates it. Items that have no view
            // model are skipped.
            var itemIterator = (ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Where(obj => _internalVmMap.ContainsKey(obj)).Select(obj => _internalVmMap[obj]);
            // Text filters only when the match is not forced, the entry is enabled and the text is
            // not blank. In filter mode the text must also differ from the selected Value. For
            // example, with selected Value "Berlin", Text "Berlin" shows the full list while "Be"
            // shows only the matches.
            if (!forceCompleteMatch && EntryEnabled && !string.IsNullOrWhiteSpace(txt) && (!IsFiltered || !txt.Equals(_selectedInternal?.Value)))
            {
                itemIterator = itemIterator.Where(vm => vm.Value.Match(txt)).OrderBy(vm => vm.Value);
            }

            _internalItems.AddRange(itemIterator);
        }

        /// <summary>
        /// Selects the item the tapped view model wraps, so the change flows through
        /// OnSelectedItemChanged. The caller decides whether the list closes.
        /// </summary>
        internal void OnListItemTapped(ExpandedItemVM item, bool closeExpansion)
        {
            SelectedItem = item.BindingContext;
            if (closeExpansion)
            {
                IsExpanded = false;
            }


        }

        /// <summary>
        /// Closing while filtered first leaves filter mode, and the setter restores Text. Opening
        /// refreshes the full list with forceCompleteMatch, so the current Text cannot hide items.
        /// </summary>
        public void ToggleList()
        {
            if (IsExpanded && IsFiltered)
            {
                IsFiltered = false;
            }
            if (!IsExpanded)
            {
                ResetFilter(forceCompleteMatch: true);
            }
            IsExpanded = !IsExpanded;
        }

    }
}
