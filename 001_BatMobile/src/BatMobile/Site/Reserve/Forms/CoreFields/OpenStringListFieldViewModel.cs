/*
 * Backs a free-text string field whose option list mixes emphasized suggestions with the field's
 * fixed options. LoadVMAsync fills Options with the site's suggestions whose key matches this
 * field's Id, then appends the field's own options. Only then does it read the stored value and
 * announce it. AddTemporarySuggestions pushes extra emphasized entries to the top. Each change to
 * the selection goes to the form values through the value helper, and UpdateReserveAsync copies it
 * into the reserve model.
 */
using BatMobile.SDK.Controls;
using BatMobile.Site.Reserve.Item;
using SolbeRia.Forms.Core.Fields.Lists.Options;
using SolbeRia.Forms.Core.Values;
using SolbeRia.PCL.SDK.Observable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.Forms.CoreFields
{

    public class OpenStringListFieldViewModel : FieldViewModel<string>, IAcceptTemporarySuggestions
    {
        protected readonly SiteModel _chantier;
        protected string _selectedValue;

        protected IOptionsField<string> Field => base.Field as IOptionsField<string>;

        public ObservableCollectionExtended<SimpleEmphasizableItem> Options { get; protected set; }

        public string SelectedValue
        {
            get
            {
                return _selectedValue;
            }

            set
            {
                if (_selectedValue != value)
                {
                    _selectedValue = value;
                    // Only this setter sets HasChanged; LoadVMAsync assigns the backing field
                    // directly, so loading the stored value is not counted as a change.
                    HasChanged = true;
                    _valueHelper.SetValue(_formValues, value);
                    OnPropertyChanged(nameof(SelectedValue));
                }
            }
        }

        public bool HasChanged { get; set; }

        public OpenStringListFieldViewModel(IOptionsField<string> field, IFormValues formValues, SiteModel chantier) : base(field, formValues)
        {
            _chantier = chantier;
            _valueHelper = new ReserveOpenStringListValueHelper(field);
            Options = new ObservableCollectionExtended<SimpleEmphasizableItem>();        
        }

        public void AddTemporarySuggestions(IEnumerable<string> values)
        {
            if (values != null)
            {
                // Duplicates and null or empty strings are dropped; reversing before inserting
                // each at index 0 keeps input order, so [a, b] ends up as a, b above the existing
                // options.
                foreach (var value in values.Distinct().Where(s => !String.IsNullOrEmpty(s)).Reverse().ToList())
                {
                    Options.Insert(0, new SimpleEmphasizableItem(value, true));
                }
            }
        }

        public override async Task LoadVMAsync()
        {
            List<System.Collections.Generic.KeyValuePair<string, List<string>>> suggestions = (await _chantier.GetSuggestionsAsync()).ReserveFormsSuggestions.Where(s => string.Equals(s.Key, Id)).ToList();
            foreach (var suggestion in suggestions)
            {
                foreach (string suggestionText in suggestion.Value)
                {
                    Options.Add(new SimpleEmphasizableItem(suggestionText, true));
                }
            }

            Options.AddRange(Field.Options.Select(option => new SimpleEmphasizableItem(option, false)).ToList());
            _selectedValue = _valueHelper.GetValue(_formValues);
            OnPropertyChanged(nameof(SelectedValue));
        }

        public override Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
            reserve.Model.FormValues[Id] = SelectedValue;
            return Task.FromResult(true);
        }
    }
}
