/*
 * Ties a form's observations field to the Observations text of a reserve model. The view model
 * shows and edits that text for the UI. It gives the form engine a helper that reads and writes
 * the same property through the form values. On load, it adds the site's suggestions to its pick
 * list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Controls;
using BatMobile.Site.ViewModels;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Observation
{
    public class ReserveObservationFieldViewModel : ObservationFieldViewModel
    {
        protected Base.ReserveModelBase Reserve => _item as Base.ReserveModelBase;
        public override string Observations
        {
            // A null text shows as an empty string, so bindings never receive null.
            get => Reserve.Observations ?? string.Empty;
            set
            {
                Reserve.Observations = value;
                OnPropertyChanged(nameof(Observations));
            }
        }

        public ReserveObservationFieldViewModel(IField @field, SiteModel site, Base.ReserveModelBase reserve) : base(@field, site, reserve)
        {
        }

        protected override ObservationsValueHelper GetValueHelper() => new ReserveObservationsValueHelper(_field);

        public override async Task LoadVMAsync()
        { 
            var suggestions = await _chantier.GetSuggestionsAsync();
            // Each suggestion is wrapped with its flag set to true and appended after any items
            // already in the list.
            ListObservations.AddRange(suggestions.ObservationsSuggestions.Select(x => new SimpleEmphasizableItem(x, true)));
        }
    }

    public class ReserveObservationsValueHelper : ObservationsValueHelper
    {
        public ReserveObservationsValueHelper(IField field) : base(field)
        {
        }

        public override string GetValue(IFormValues formValues)
        {
            var reserveModel = formValues as Base.ReserveModelBase;
            // Empty text counts as no value, so both "" and null return null.
            return string.IsNullOrEmpty(reserveModel.Observations) ? null : reserveModel.Observations;
        }

        public override string ValueToString(IFormValues formValues) => (formValues as Base.ReserveModelBase).Observations ?? string.Empty;

        public override void SetValue(IFormValues formValues, string value) => (formValues as Base.ReserveModelBase).Observations = value;
    }
}
