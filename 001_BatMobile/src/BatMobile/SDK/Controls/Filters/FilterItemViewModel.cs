/*
 * Wraps a FilterItem as a checkable row. IsChecked starts true, and each real change of it raises
 * a property change and then runs the callback given by the owning filter, which uses it to
 * recompute its "all checked" state. SwitchIsCheckedCommand toggles through the same setter.
 * SetIsChecked bypasses both the notification and the callback.
 */
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.Controls.Filters
{
    public class FilterItemViewModel : ObservableObject
    {
        private bool _isChecked = true;

        protected System.Action _onValueChangedAction;

        public FilterItem Item { get; protected set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value != _isChecked)
                {
                    _isChecked = value;
                    OnPropertyChanged(nameof(IsChecked));
                    // The constructor's action must not be null, or any change of IsChecked
                    // through this setter throws.
                    _onValueChangedAction.Invoke();
                }
            }
        }

        public string Value => Item.Value;

        public string Label => Item.Label;

        /// <summary>
        /// A null or empty label is shown as the no-value wording.
        /// </summary>
        public string VisualLabel => string.IsNullOrEmpty(Label) ? Wording.Business.noValue : Label;

        public Command SwitchIsCheckedCommand { get; private set; }

        public FilterItemViewModel(FilterItem item, System.Action onValueChanged)
        {
            _onValueChangedAction = onValueChanged;
            _isChecked = true;
            Item = item;

            SwitchIsCheckedCommand = new Command(SwitchIsChecked);
        }

        private void SwitchIsChecked()
        {
            IsChecked = !IsChecked;
        }

        /// <summary>
        /// Only the field is written, so bindings are not refreshed and the owning filter is not
        /// told.
        /// </summary>
        public void SetIsChecked(bool isChecked)
        {
            _isChecked = isChecked;
        }
    }
}
