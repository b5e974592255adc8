/*
 * Wraps one selectable value for selector lists; setting IsSelected always notifies, even if the
 * value is unchanged, and ApplySelection is the overridable hook through which groups spread a
 * selection.
 */
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.Controls
{
    public class SelectorItem : ObservableObject
    {
        public object Value { get; set; }

        /// <summary>
        /// Throws when Value is null.
        /// </summary>
        public string ValueToDisplay { get => Value.ToString(); }

        private bool _isSelected;
        public virtual bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public SelectorItem(object value)
        {
            Value = value;
        }

        public virtual void ApplySelection(bool selection)
        {
            IsSelected = selection;
        }
    }
}
