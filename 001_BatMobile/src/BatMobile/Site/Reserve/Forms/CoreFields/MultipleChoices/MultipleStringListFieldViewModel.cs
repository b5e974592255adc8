/*
 * Form field view model for picking several string options. It wraps each field option in a
 * selectable view model and marks the ones whose ids match the stored form value. After each
 * selection change it writes the selected options back to the form values and raises notifications
 * for ValueString and the clear button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BatMobile.Site.Reserve.Forms.CoreFields.Lists;
using SolbeRia.Forms.Core.Fields.Lists.Options;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.CoreFields.MultipleChoices
{
    public class MultipleStringListFieldViewModel : FieldViewModel <IEnumerable <IOptionWithId <string>>>
    {
        private          bool _isClearButtonVisible;

        public ObservableCollection <SelectableStringOptionViewModel> Options { get; protected set; }

        /// <summary>
        /// This is recomputed from Options on every read, so it reflects the IsSelected flags at
        /// the moment of the call and returns a new list each time.
        /// </summary>
        public List <SelectableStringOptionViewModel> SelectedOptions
            => Options.Where ( option => option.IsSelected ).ToList ( );

        public string ValueString => _valueHelper.ValueToString ( _formValues );

        public bool IsClearButtonVisible
        {
            // The button shows only when the stored flag is set and at least one option is
            // selected. The selection part is computed, so SelectionChanged raises this
            // notification itself.
            get => SelectedOptions.Any ( ) && _isClearButtonVisible;

            set
            {
                _isClearButtonVisible = value;
                OnPropertyChanged ( nameof ( IsClearButtonVisible ) );
            }
        }

        public MultipleStringListFieldViewModel ( IOptionsField <IOptionWithId <string> , IEnumerable <IOptionWithId <string>>> field , IFormValues formValues )
            : base ( field , formValues )
        {
            _valueHelper = new ReserveMultipleStringListValueHelper ( field );

            Options = new ObservableCollection <SelectableStringOptionViewModel> ( field.Options.Select ( option => new SelectableStringOptionViewModel ( option as StringOptionWithId ) ) );

            // Restores the stored selection by id using ordinal comparison. The break marks only
            // the first matching option, so duplicate ids select a single entry, and stored ids
            // that match no option are ignored.
            foreach ( var value in _valueHelper.GetValue ( _formValues ) )
            {
                foreach ( var selectableStringOptionViewModel in Options.Where ( option => string.Equals ( option.Id , value.Id ) ) )
                {
                    selectableStringOptionViewModel.IsSelected = true;
                    break;
                }
            }
        }

        public void SelectionChanged ( )
        {
            // Stores the selected options in Options order, then notifies ValueString and
            // IsClearButtonVisible, since neither raises its own notification. Toggling IsSelected
            // alone leaves the form values unchanged until this method runs.
            _valueHelper.SetValue ( _formValues , SelectedOptions.Select ( v => v.GetOption ( ) ).ToList ( ) );
            OnPropertyChanged ( nameof ( ValueString ) );
            OnPropertyChanged ( nameof ( IsClearButtonVisible ) );
        }
    }
}
