/*
 * Holds the view-model base for one form field and its typed variant. The base exposes the field's
 * id, a label taken from the field's value helper, and load and reserve-update hooks that complete
 * at once unless a subclass overrides them. The typed variant adds the typed field, its
 * description, a helper typed for T and the form's values.
 */
using BatMobile.Site.Reserve.Item;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Forms
{
    public class FieldViewModel<T> : FieldViewModelBase
    {
        protected IFieldValueHelper<T> _valueHelper;
        protected IFormValues _formValues;
        /// <summary>
        /// Null when the stored field is not an ICoreField&lt;T&gt;, and then Description throws.
        /// </summary>
        protected ICoreField<T> Field => this._field as ICoreField<T>;
        public string Description => Field.Description;

        public FieldViewModel(ICoreField<T> field, IFormValues formValues) : base(field)
        {
            // The as-cast yields null when the factory's helper is not typed for T.
            _valueHelper = ValueHelperFactory.GetHelper(field) as IFieldValueHelper<T>;
            _formValues = formValues;
        }
    }

    public class FieldViewModelBase : ObservableObject
    {
        protected IField _field;

        public virtual string Id => _field.Id;
        public virtual string Label => ValueHelperFactory.GetHelper(_field).GetLabel();

        public FieldViewModelBase(IField field)
        {
            this._field = field;
        }

        public virtual Task LoadVMAsync()
        {
            return Task.FromResult(true);
        }

        public virtual Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
            return Task.FromResult(true);
        }
    }
}
