/*
 * Holds a numeric range filter whose bounds are edited as strings and read by the range predicate
 * in FiltersHelper. The two bound setters keep the range ordered by pulling the opposite bound
 * onto a new value that crosses it. LoadVMAsync builds the item list once and, when a max-value
 * source is set, seeds the upper bound with the formatted maximum, which ResetToValue and
 * ValidateMaxValue also restore.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.Filters.Filter
{
    public class RangeFilterItemViewModel : FilterItemViewModel
    {
        public RangeFilterItemViewModel(FilterItem item, Action onValueChanged) : base(item, onValueChanged)
        {
        }
    }

    public class RangeFilterViewModel : FilterViewModelBase
    {
        private double _maxValue;
        private string _fromValue;
        private string _toValue;

        public double MaxValue => _maxValue;
        public override bool CanCheckAll => false;
        public override bool CanSearch => false;

        public string FromValue
        {
            get => _fromValue;
            set
            {
                if (!string.Equals(_fromValue, value))
                {
                    _fromValue = value;
                    OnPropertyChanged(nameof(FromValue));
                    OnPropertyChanged(nameof(IsFiltered));

                    // Example: ToValue "5" and a new FromValue "8" set ToValue to "8"; that setter
                    // sees 8 is not below 8 and stops, so the setters recurse no further.
                    if (double.TryParse(ToValue, out var valueTo) && double.TryParse(value, out var valueFrom) && valueTo < valueFrom)
                        ToValue = value;

                    HasChanged = true;
                }
            }
        }

        public string ToValue
        {
            get => _toValue;
            set
            {
                if (!string.Equals(_toValue, value))
                {
                    _toValue = value;
                    OnPropertyChanged(nameof(ToValue));
                    OnPropertyChanged(nameof(IsFiltered));

                    if (double.TryParse(FromValue, out var valueFrom) && double.TryParse(value, out var valueTo) && valueTo < valueFrom)
                        FromValue = value;

                    HasChanged = true;
                }
            }
        }

        public Func<Task<double>> GetMaxValueAsync { get; set; }


        /// <summary>
        /// Reads as base.IsFiltered, or a non-blank FromValue, or a non-blank ToValue that differs
        /// from the formatted maximum. Example: with maximum 12.5, ToValue "12.5" and an empty
        /// FromValue count as unfiltered unless the base says otherwise.
        /// </summary>
        public override bool IsFiltered => !(!base.IsFiltered && string.IsNullOrWhiteSpace(FromValue)) || (!string.IsNullOrWhiteSpace(ToValue) && !string.Equals(ToValue, MaxValueToString));

        /// <summary>
        /// Formats with at most two decimals and no trailing zeros, so 100 gives "100" and 12.5
        /// gives "12.5"; IsFiltered compares against this exact string.
        /// </summary>
        public string MaxValueToString => _maxValue.ToString("0.##");

        public Command ResetToValueCommand { get; set; }
        public Command ResetFromValueCommand { get; set; }


        public RangeFilterViewModel(string fieldId, string title, bool canBeHidden = true, bool isEnabled = true) : base(fieldId, title, canBeHidden, isEnabled)
        {
            ResetFromValueCommand = new Command(ResetFromValue);
            ResetToValueCommand = new Command(ResetToValue);
        }

        protected override FilterItemViewModel CreateFilter(FilterItem filterItem)
        {
            return new RangeFilterItemViewModel(filterItem, Item_ValueChanged);
        }

        public void ResetToValue()
        {
            ToValue = MaxValueToString;
        }

        public void ResetFromValue()
        {
            FromValue = string.Empty;
        }

        public void ValidateMaxValue()
        {
            // An empty upper bound becomes the maximum.
            if (string.IsNullOrWhiteSpace(_toValue))
                ToValue = MaxValueToString;
        }

        public async override Task LoadVMAsync()
        {
            // Loading runs once per instance; a disabled filter gets no items but is still marked
            // loaded.
            if (!IsLoaded)
            {
                IsLoading = true;

                if (IsEnabled)
                {
                    var listVMs = new List<FilterItemViewModel>();

                    // Without a data source, the filter still gets one empty item.
                    if (GetDataAsync != null)
                    {
                        var items = await GetDataAsync();

                        foreach (var item in items)
                        {
                            var filter = CreateFilter(item);
                            listVMs.Add(filter);
                        }

                    }
                    else
                        listVMs.Add(CreateFilter(new FilterItem()));


                    InitFilterItems(listVMs);
                    AreAllChecked = true;

                    if (GetMaxValueAsync != null)
                    {
                        _maxValue = await GetMaxValueAsync();
                        // Writing the field skips the setter, so HasChanged stays untouched and no
                        // clamping runs; the notifications below refresh the bindings.
                        _toValue = MaxValueToString;
                    }

                    OnPropertyChanged(nameof(FromValue));
                    OnPropertyChanged(nameof(ToValue));
                    OnPropertyChanged(nameof(IsFiltered));
                };

                IsLoaded = true;
            }

            IsLoading = false;
        }

        public override void Reset()
        {
            base.Reset();
            // FromValue is cleared first, so setting ToValue next finds no numeric lower bound to
            // drag.
            ResetFromValue();
            ResetToValue();
        }
    }
}
