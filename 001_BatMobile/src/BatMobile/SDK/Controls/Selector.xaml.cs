/*
 * Shows a list of values as selectable views in a flex layout and keeps each wrapper's selection
 * state in step with either one bound value or a bound list of values. Setting ItemsSource
 * rebuilds ItemsInternalSource, wrapping each item as a SelectorItem, or as a SelectorItems group
 * when the item is itself a sequence of objects. ItemTemplate is wrapped so that, outside
 * check-box mode, each item's view sits inside a ContentButton whose command calls SelectValue
 * with that item's Value. SelectValue changes the wrappers and writes to ItemSelected or
 * ItemsSelected, and those property and collection changes run UpdateItems, which re-syncs the
 * wrappers and raises SelectionChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BatMobile.Skeleton.Utils;
using MoreLinq;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Selector : FlexLayout
    {
        /// <summary>
        /// Resource keys for item templates; RadioButtonTemplateId is looked up in Resources when
        /// Mode becomes RadioButton.
        /// </summary>
        internal static readonly string CheckboxTemplateId      = "selectorCheckboxTemplate";
        internal static readonly string CheckboxesTemplateId    = "selectorCheckboxesTemplate";
        internal static readonly string RadioButtonTemplateId   = "selectorRadioButtonTemplate";

        /// <summary>
        /// Replacing the source rebuilds the wrapper items; if the new list raises collection
        /// events, later changes to it rebuild them too.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource),
            typeof(IList),
            typeof(Selector),
            null,
            BindingMode.OneWay,
            propertyChanged: OnItemsSourceChanged);

        /// <summary>
        /// Used when MultipleSelectionEnabled is true; SelectValue adds and removes values in this
        /// list in place, and its collection events re-sync the wrappers.
        /// </summary>
        public static readonly BindableProperty ItemsSelectedProperty = BindableProperty.Create(
            nameof(ItemsSelected),
            typeof(IList),
            typeof(Selector),
            null,
            BindingMode.TwoWay,
            propertyChanged: OnItemsSelectedChanged);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(Selector),
            null,
            BindingMode.OneWay,
            propertyChanged: OnItemTemplateChanged);

        /// <summary>
        /// Used when MultipleSelectionEnabled is false; SelectValue assigns it and the change
        /// callback re-syncs the wrappers. Assigning an equal value raises no change callback.
        /// </summary>
        public static readonly BindableProperty ItemSelectedProperty = BindableProperty.Create(
            nameof(ItemSelected),
            typeof(object),
            typeof(Selector),
            null,
            BindingMode.TwoWay,
            propertyChanged: OnItemSelectedChanged);

        public static readonly BindableProperty MultipleSelectionEnabledProperty = BindableProperty.Create(
            nameof(MultipleSelectionEnabled),
            typeof(bool),
            typeof(Selector),
            false);

        /// <summary>
        /// When true (the default), clicking a selected item clears it even if nothing stays
        /// selected; when false, the single selection, or the last one in multiple mode, can't be
        /// cleared by clicking.
        /// </summary>
        public static readonly BindableProperty EmptyUniqueSelectionEnabledProperty = BindableProperty.Create(
            nameof(EmptyUniqueSelectionEnabled),
            typeof(bool),
            typeof(Selector),
            true);

        /// <summary>
        /// Changing Mode sets MultipleSelectionEnabled and ItemTemplate together; None leaves both
        /// as they are.
        /// </summary>
        public static readonly BindableProperty ModeProperty = BindableProperty.Create(
            nameof(Mode),
            typeof(SelectorMode),
            typeof(Selector),
            SelectorMode.None,
            propertyChanged: OnSelectorModeChanged);

        public static readonly BindableProperty ApplyGrowOnSelectedProperty = BindableProperty.Create(
            nameof(ApplyGrowOnSelected),
            typeof(bool),
            typeof(Selector),
            false,
            propertyChanged: OnGrowOnSelectedChanged);

        public static readonly BindableProperty ItemGrowProperty = BindableProperty.Create(
            nameof(ItemGrow),
            typeof(double),
            typeof(Selector),
            default(double));

        public static readonly BindableProperty ItemBasisProperty = BindableProperty.Create(
            nameof(ItemBasis),
            typeof(FlexBasis),
            typeof(Selector),
            FlexBasis.Auto);

        /// <summary>
        /// Raised at the end of each UpdateItems run, even when no selection actually changed, for
        /// example after a source rebuild.
        /// </summary>
        public event EventHandler SelectionChanged;

        public FlexBasis ItemBasis { get => (FlexBasis)GetValue(ItemBasisProperty); set => SetValue(ItemBasisProperty, value); }
        public double ItemGrow { get => (double)GetValue(ItemGrowProperty); set => SetValue(ItemGrowProperty, value); }

        public bool ApplyGrowOnSelected
        {
            get => (bool)GetValue(ApplyGrowOnSelectedProperty);
            set => SetValue(ApplyGrowOnSelectedProperty, value);
        }
        public bool EmptyUniqueSelectionEnabled
        {
            get => (bool)GetValue(EmptyUniqueSelectionEnabledProperty);
            set => SetValue(EmptyUniqueSelectionEnabledProperty, value);
        }
        public bool MultipleSelectionEnabled
        {
            get => (bool)GetValue(MultipleSelectionEnabledProperty);
            set => SetValue(MultipleSelectionEnabledProperty, value);
        }
        public object ItemSelected
        {
            get => GetValue(ItemSelectedProperty);
            set => SetValue(ItemSelectedProperty, value);
        }
        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        public IList ItemsSelected
        {
            get => (IList)GetValue(ItemsSelectedProperty);
            set => SetValue(ItemsSelectedProperty, value);
        }
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
        public SelectorMode Mode
        {
            get => (SelectorMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        /// <summary>
        /// Wrappers built from ItemsSource that carry IsSelected; OnSourceChanged rebuilds them in
        /// full.
        /// </summary>
        public ObservableCollectionExtended<SelectorItem> ItemsInternalSource { get; private set; }

        /// <summary>
        /// Set only by OnItemTemplateChanged, which raises PropertyChanged by hand since this is a
        /// plain property rather than a bindable one.
        /// </summary>
        public DataTemplateSelector ItemInternalTemplate { get; private set; }

        /// <summary>
        /// Bound as the Command of each ContentButton made in CreateInternalTemplate; its parameter
        /// is the clicked item's Value.
        /// </summary>
        public Command<object> SelectValueCommand { get; set; }

        public Selector()
        {
            // Must exist before InitializeComponent, because property callbacks fired while XAML
            // is applied, such as an ItemsSource change, clear and fill this collection.
            ItemsInternalSource = new ObservableCollectionExtended<SelectorItem>();
            SelectValueCommand = new Command<object>(SelectValue);

            InitializeComponent();
        }

        /// <summary>
        /// Only a change to true acts: it adds the grow triggers to views already in Children,
        /// while views created later get them in CreateInternalTemplate. Switching back to false
        /// leaves existing triggers in place.
        /// </summary>
        private static void OnGrowOnSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Selector selector &&
                newValue is bool applyGrowOnSelected &&
                applyGrowOnSelected)
            {
                foreach (var child in selector.Children)
                {
                    selector.ApplyGrowTriggerOnView(child);
                }
            }
        }
        private static void OnSelectorModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Selector selector &&
                newValue is SelectorMode mode)
            {
                switch (mode)
                {
                    case SelectorMode.CheckBox:
                        selector.MultipleSelectionEnabled = true;
                        selector.ItemTemplate = new SelectorCheckboxDataTemplateSelector();
                        break;
                    case SelectorMode.RadioButton:
                        selector.MultipleSelectionEnabled = false;
                        // Resources are filled by InitializeComponent; if the key is missing or
                        // holds something other than a DataTemplate, ItemTemplate stays unchanged.
                        if (selector.Resources.TryGetValue(RadioButtonTemplateId, out var resource) &&
                            resource is DataTemplate radioButtonTemplate)
                        {
                            selector.ItemTemplate = radioButtonTemplate;
                        }
                        break;
                    case SelectorMode.None:
                        break;
                }
            }
        }
        private static void OnItemsSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var selector = bindable as Selector;
            if (selector != null)
            {
                // Detach from the old list so a replaced list no longer triggers re-syncs, then
                // attach to the new one.
                if (oldValue != null && oldValue is INotifyCollectionChanged oldNotifier)
                {
                    oldNotifier.CollectionChanged -= selector.OnCollectionChanged;
                }
                if (newValue != null && newValue is INotifyCollectionChanged newNotifier)
                {
                    newNotifier.CollectionChanged += selector.OnCollectionChanged;
                }
            }
            // Re-syncs the wrappers against the new list straight away.
            selector.UpdateItems();
        }
        private static void OnItemSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Selector selector)
            {
                selector.UpdateItems();
            }
        }
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Selector selector)
            {
                if (oldValue != null && oldValue is INotifyCollectionChanged oldNotifier)
                {
                    oldNotifier.CollectionChanged -= selector.OnItemsSourceCollectionChanged;
                }
                if (newValue != null && newValue is INotifyCollectionChanged newNotifier)
                {
                    newNotifier.CollectionChanged += selector.OnItemsSourceCollectionChanged;
                }
                // Only sources whose items are reference types pass this test, since
                // IEnumerable<T> covariance doesn't cover value types; a null source leaves the
                // current wrappers untouched.
                if (newValue is IEnumerable<object> enumerable)
                {
                    selector.OnSourceChanged();
                }                
            }
        }
        private static void OnItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Selector selector &&
                newValue is DataTemplate template)
            {
                // Mode is read each time content is created, not now, so each view follows the
                // Mode current at its creation: CheckBox mode uses the template's content as it
                // is, any other mode wraps it in a ContentButton.
                selector.ItemInternalTemplate = new SelectorDataTemplateSelector(template, dt =>
                    new DataTemplate(() =>
                    {
                        if (selector.Mode == SelectorMode.CheckBox)
                        {
                            return dt.CreateContent() as View;
                        }
                        return selector.CreateInternalTemplate(dt.CreateContent() as View);
                    }));
                selector.OnPropertyChanged(nameof(ItemInternalTemplate));
            }
        }

        /// <summary>
        /// Builds the clickable wrapper: command from this selector, parameter from the item, flex
        /// Grow and Basis from ItemGrow and ItemBasis.
        /// </summary>
        private View CreateInternalTemplate(View content)
        {
            var button = new ContentButton();
            button.SetBinding(
                ContentButton.CommandProperty, 
                new Binding(nameof(SelectValueCommand), source: this));
            // A path-only binding resolves against the button's BindingContext, read here as a
            // SelectorItem, so the parameter is that item's Value.
            button.SetBinding(
                ContentButton.CommandParameterProperty,
                nameof(SelectorItem.Value));
            button.SetBinding(
                FlexLayout.GrowProperty,
                new Binding(nameof(ItemGrow), source: this));
            button.SetBinding(
                FlexLayout.BasisProperty,
                new Binding(nameof(ItemBasis), source: this));

            button.Content = content;
            // The content, not the button, follows the selector's IsEnabled.
            content.SetBinding(
                IsEnabledProperty,
                new Binding(nameof(IsEnabled), source: this));

            if (ApplyGrowOnSelected)
            {
                ApplyGrowTriggerOnView(button);
            }

            return button;
        }

        /// <summary>
        /// Makes the selected item's view take the free space: IsSelected true sets Grow to 1,
        /// false sets it to 0. With three items and the second selected, the second gets Grow 1 and
        /// the others 0, so it stretches over the remaining width.
        /// </summary>
        private void ApplyGrowTriggerOnView(View view)
        {
            var selectedGrowTrigger = new DataTrigger(typeof(ContentButton))
            {
                Binding = new Binding(nameof(SelectorItem.IsSelected)),
                Value = true,
            };
            selectedGrowTrigger.Setters.Add(
                new Setter
                {
                    Property = GrowProperty,
                    Value = 1,
                });

            var unSelectedGrowTrigger = new DataTrigger(typeof(ContentButton))
            {
                Binding = new Binding(nameof(SelectorItem.IsSelected)),
                Value = false,
            };
            unSelectedGrowTrigger.Setters.Add(
                new Setter
                {
                    Property = GrowProperty,
                    Value = 0
                });

            // Clearing first keeps repeated calls from stacking duplicate triggers; it also drops
            // any other triggers the view had.
            view.Triggers.Clear();
            view.Triggers.Add(selectedGrowTrigger);
            view.Triggers.Add(unSelectedGrowTrigger);
        }

        /// <summary>
        /// Finds the wrapper whose Value is the clicked value, then applies selection by mode. ==
        /// on object operands compares references, so a match relies on getting the same instance
        /// held in an item's Value. If several match, the last one in the loop wins.
        /// </summary>
        private void SelectValue(object value)
        {
            SelectorItems itemsSelected = null;
            SelectorItem itemSelected = null;
            foreach (var selectorItem in ItemsInternalSource)
            {
                // A match inside a group records the group so its own status can be refreshed;
                // otherwise the entry itself, group or not, is compared.
                if (selectorItem is SelectorItems selectorItems
                    && selectorItems.Items.FirstOrDefault(i => i.Value == value) is SelectorItem item)
                {
                    itemSelected = item;
                    itemsSelected = selectorItems;
                }
                else if (selectorItem.Value == value)
                {
                    itemSelected = selectorItem;
                    itemsSelected = null;
                }
            }

            if (MultipleSelectionEnabled)
            {
                if (!itemSelected.IsSelected)
                {
                    itemSelected.ApplySelection(true);
                    AddOrRemoveSelectorItemsFromSelected(itemSelected);
                    itemsSelected?.UpdateSelectionStatus();
                }
                else
                {
                    // Deselecting is refused only when empty selection is disabled and this is the
                    // last selected value; for example, with ItemsSelected holding one value and
                    // EmptyUniqueSelectionEnabled false, the click does nothing.
                    if (EmptyUniqueSelectionEnabled || ItemsSelected.Count > 1)
                    {
                        itemSelected.ApplySelection(false);
                        AddOrRemoveSelectorItemsFromSelected(itemSelected);
                        itemsSelected?.UpdateSelectionStatus();
                    }
                }
            }
            else
            {
                if(EmptyUniqueSelectionEnabled)
                {
                    // Toggles the clicked item; the assignment below then runs UpdateSelectedItem,
                    // which deselects the others when the new value is non-null. When it becomes
                    // null, the clicked item was already cleared here.
                    itemSelected.ApplySelection(!itemSelected.IsSelected);
                    ItemSelected = itemSelected.IsSelected ? itemSelected.Value : null;
                }
                else
                {
                    itemSelected.ApplySelection(true);
                    ItemSelected = itemSelected.Value;
                }
            }
        }

        /// <summary>
        /// Mirrors a wrapper's new state into ItemsSelected: a group contributes all its children's
        /// values, a single wrapper its own Value passed through AsEnumerable.
        /// </summary>
        private void AddOrRemoveSelectorItemsFromSelected(SelectorItem selectorItem)
        {
            var selectorItemValues = selectorItem is SelectorItems selectorItems
                ? selectorItems.Items.Select(i => i.Value).ToList()
                : selectorItem.Value.AsEnumerable();

            // Read once before the loop, so every value gets the same add or remove decision.
            var selectionStatus = selectorItem.IsSelected;
            selectorItemValues.ForEach(i =>
            {
                if (selectionStatus)
                {
                    // Contains keeps duplicates out of the list; with no ItemsSelected bound,
                    // nothing is recorded.
                    if (ItemsSelected != null && !ItemsSelected.Contains(i))
                    {
                        ItemsSelected.Add(i);
                    }
                }
                else
                {
                    ItemsSelected?.Remove(i);
                }
            });
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reacts to a Reset or to any event carrying items; a Move or Replace qualifies
            // because it carries both new and old items.
            if (e.Action == NotifyCollectionChangedAction.Reset 
                || (e.NewItems != null && e.NewItems.Count > 0) 
                || (e.OldItems != null && e.OldItems.Count > 0))
            {
                UpdateItems();
            }
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change in the source collection rebuilds every wrapper rather than patching the
            // affected ones.
            OnSourceChanged();
        }

        private void OnSourceChanged()
        {
            if (ItemsSource is IEnumerable<object> items)
            {
                // Clearing first means the internal items are recreated on every source change, so
                // their selection state is restored by the UpdateItems call after the rebuild.
                ItemsInternalSource.Clear();
                ItemsInternalSource.AddRange(items.Select(i =>
                {
                    if (i is IEnumerable<object> subItems)
                    {
                        // The group's Value is the sequence itself, and each of its elements gets
                        // its own SelectorItem.
                        return new SelectorItems(i, subItems.Select(subI => new SelectorItem(subI)));
                    }
                    else
                    {
                        return new SelectorItem(i);
                    }
                }));
                UpdateItems();
            }
        }

        private void UpdateItems()
        {
            // MultipleSelectionEnabled decides which bound property is the source of truth for the
            // wrappers.
            if (MultipleSelectionEnabled)
            {
                UpdateSelectedItems();
            }
            else
            {
                UpdateSelectedItem();
            }

            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateSelectedItems()
        {
            // Needs both collections; with ItemsSelected null the wrappers keep their current
            // state. IList.Contains matches by Equals.
            if (ItemsInternalSource != null && ItemsSelected != null)
            {
                foreach (var selectorItem in ItemsInternalSource)
                {
                    if (selectorItem != null)
                    {
                        if (selectorItem is SelectorItems items)
                        {
                            // Children are updated first so the group can derive its own status
                            // from them afterwards.
                            items.Items.ForEach(i => i.ApplySelection(ItemsSelected.Contains(i.Value)));
                            items.UpdateSelectionStatus();
                        }
                        else
                        {
                            selectorItem.ApplySelection(ItemsSelected.Contains(selectorItem.Value));
                        }
                    }
                }
            }
        }

        private void UpdateSelectedItem()
        {
            // A null ItemSelected leaves the wrappers unchanged; otherwise static Equals handles
            // nulls and compares by value, so only wrappers equal to ItemSelected end up selected
            // and all others are cleared.
            if (ItemsInternalSource != null && ItemSelected != null)
            {
                foreach (var selectorItem in ItemsInternalSource)
                {
                    if (selectorItem != null)
                    {
                        selectorItem.ApplySelection(Equals(ItemSelected, selectorItem.Value));
                    }
                }
            }
        }
    }
}
