/*
 * Exposes a FilterItem as a bindable checkbox row: Value and Label read and write through to the
 * item, while the checked state lives only here and raises both PropertyChanged and
 * IsCheckedChanged when it actually changes.
 */
using System;
using BatMobile.SDK.Controls.Filters;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Dashboard
{
    public class FilterStateViewModel : ObservableObject
    {
        private FilterItem Item { get; set; }
        /// <summary>
        /// Starts true, so constructing with isChecked true raises no notifications.
        /// </summary>
        private bool _isChecked = true;

        public FilterStateViewModel(bool isChecked, FilterItem item)
        {
            IsChecked = isChecked;
            Item = item;
            // Toggles through the setter, so each tap raises both notifications.
            SwitchIsCheckedCommand = new Command(() => IsChecked = !IsChecked);
        }
        
        public event EventHandler IsCheckedChanged;
        
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // Assigning the current value returns early without notifying.
                if (value == _isChecked) return;

                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
                IsCheckedChanged?.Invoke(this, null);
            }
        }

        public string Value
        {
            get => Item.Value;
            set
            {
                Item.Value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
        
        public string Label
        {
            // A null label displays the no-value wording, but the setter still stores whatever is
            // assigned, null included.
            get => Item.Label ?? Wording.Business.noValue;
            set
            {
                Item.Label = value;
                OnPropertyChanged(nameof(Label));
            }
        }
        
        public Command SwitchIsCheckedCommand { get; private set; }
    }
}
