/*
 * Binds a nullable date form field to the UI. The selected date is read from the form values when
 * the view model is built. Each change is written back through the value helper. The date is
 * copied into the reserve model's form values when UpdateReserveAsync runs.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Item;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Dates;
using SolbeRia.Forms.Core.Values;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Forms.CoreFields
{
    public class DateFieldViewModel : FieldViewModel<DateTime?>
    {
        protected DateTime? _selectedValue;

        public DateTime? SelectedValue
        {
            get => _selectedValue;

            set
            {
                // Equal values are skipped to avoid redundant writes and notifications;
                // IsDateVisible is raised too because it depends on the selection.
                if (value != _selectedValue)
                {
                    _selectedValue = value;
                    _valueHelper.SetValue(_formValues, value);
                    OnPropertyChanged(nameof(SelectedValue));
                    OnPropertyChanged(nameof(IsDateVisible));
                }
            }
        }

        public Command OpenPickerCommand { get; set; }
        public Command ResetCommand { get; set; }

        public DateTime? DefaultValue => Field.GetDefaultValue();

        /// <summary>
        /// False when the selection equals the field default, so with a null default a cleared date
        /// hides.
        /// </summary>
        public bool IsDateVisible => SelectedValue != Field.GetDefaultValue();

        public DateFieldViewModel(ICoreField<DateTime?> field, IFormValues formValues) : base(field, formValues)
        {
            _valueHelper = new DateValueHelper(field);
            _selectedValue = _valueHelper.GetValue(formValues);
            OpenPickerCommand = new Command(Focus);
            ResetCommand = new Command(Reset);
        }

        private void Reset()
        {
            SelectedValue = Field.GetDefaultValue();
        }

        private void Focus()
        {
        }

        public override Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
            reserve.Model.FormValues[Id] = SelectedValue;
            return Task.FromResult(true);
        }
    }
}
