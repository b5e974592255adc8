/*
 * View model for a location field on a reserve form. LoadVMAsync fills ListLocalisations from the
 * site's suggestions and known locations, while the Localisation property reads and writes the
 * chosen value in the form values through a LocalisationValueHelper. UpdateReserveAsync then
 * copies that value onto a reserve item.
 */
using System;
using BatMobile;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using SolbeRia.PCL.SDK.Observable;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Item;
using BatMobile.SDK.Controls;
using Humanizer;
using SolbeRia.XForms.SDK;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Localisation
{
    public class LocalisationFieldViewModel : LegacyFieldViewModel
    {
        private readonly LocalisationValueHelper _valueHelper;

        public ObservableCollectionExtended<SimpleEmphasizableItem> ListLocalisations { get; set; }

        public virtual string Localisation
        {
            get { return _valueHelper.GetValue(_item); }
            set
            {
                // Writing and notifying happen only when the value really changes, so bindings are
                // not refreshed for an identical string.
                if (!string.Equals(Localisation, value))
                {
                    _valueHelper.SetValue(_item, value);
                    OnPropertyChanged(nameof(Localisation));
                }
            }
        }

        public LocalisationFieldViewModel(IField field, SiteModel chantier, IFormValues formValues) : base(field, chantier, formValues)
        {
            _valueHelper = GetValueHelper();
            ListLocalisations = new ObservableCollectionExtended<SimpleEmphasizableItem>();
        }

        protected virtual LocalisationValueHelper GetValueHelper()
        {
            return new LocalisationValueHelper(_field);
        }

        /// <summary>
        /// Both lists are read from the site model before anything is added, and the result is
        /// appended to ListLocalisations without clearing it first.
        /// </summary>
        public override async Task LoadVMAsync()
        {
            var localisationsSuggestions = new List<SimpleEmphasizableItem>();
            var localisations = new List<SimpleEmphasizableItem>();

            // Suggestions are marked with true and keep the order the site returns them in.
            localisationsSuggestions.AddRange((await _chantier.GetSuggestionsAsync()).LocalisationSuggestions
                .Select(x => new SimpleEmphasizableItem(x, true)));

            // Known locations are marked with false and show only their Nom.
            localisations.AddRange((await _chantier.GetLocalisationsAsync()).ListLocalisations
                .Select(x => new SimpleEmphasizableItem(x.Nom, false)));

            // Suggestions come first, followed by the known locations sorted by text. For example,
            // suggestions [B, A] and locations [Z, C] give B, A, C, Z.
            ListLocalisations.AddRange(localisationsSuggestions
                .Concat(localisations.OrderBy(l => l.Content).ToList()));
        }

        public override Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
            reserve.Localisation = Localisation;

            return Task.FromResult(true);
        }
    }
}
