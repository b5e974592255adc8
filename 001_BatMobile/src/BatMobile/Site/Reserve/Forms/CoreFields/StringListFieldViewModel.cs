/*
 * Presents a string options field as a pick list: the field's options are wrapped behind a leading
 * empty choice, the stored value picks the initial selection, and each new selection is written to
 * the form values through a value helper.
 */
using System.Linq;
using SolbeRia.Forms.Core.Fields.Lists.Options;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Forms.CoreFields
{
    public class StringListFieldViewModel : FieldViewModel<IOptionWithId<string>>
    {
        protected Lists.StringOptionViewModel _selectedValue;
        
        protected IOptionsField<IOptionWithId<string>> _field => Field as IOptionsField<IOptionWithId<string>>;
            
        public System.Collections.ObjectModel.ObservableCollection<Lists.StringOptionViewModel> Options { get; protected set; }
        
        public Lists.StringOptionViewModel SelectedValue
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
                    // Writing only on a real change skips rewriting the form values when the same
                    // option is set again; clearing the selection passes null to the helper.
                    _valueHelper.SetValue(_formValues, value?.GetOption());
                    OnPropertyChanged();
                }
            }
        }

        public StringListFieldViewModel(IOptionsField<IOptionWithId<string>> field, SolbeRia.Forms.Core.Values.IFormValues formValues) : base(field, formValues)
        {
            Options = new System.Collections.ObjectModel.ObservableCollection<Lists.StringOptionViewModel>(field.Options.Select(option => new Lists.StringOptionViewModel(option as StringOptionWithId)));
            Options.Insert(0, new Lists.StringOptionViewModel(new SolbeRia.Forms.Core.Fields.Lists.Options.StringOptionWithId() { Id = null, Value = null }));
            _valueHelper = new ReserveStringListValueHelper(field);
            var value = _valueHelper.GetValue(formValues);
            // Set through the field, not the property, so nothing is written back or notified;
            // with no stored value, value?.Id is null and the first option with a null Id is
            // chosen.
            _selectedValue = Options.FirstOrDefault(option => Equals(option.Id, value?.Id));
        }

        public override System.Threading.Tasks.Task UpdateReserveAsync(Item.ReserveItemViewModel reserve)
        {
            reserve.Model.FormValues[Id] = SelectedValue.Id;
            return System.Threading.Tasks.Task.FromResult(true);
        }
    }
}
