using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Services.Messager
{
    /// <summary>
    /// Check box shown under a message (e.g. "don't warn me again"), read back from the result.
    /// </summary>
    public class Toggle : ObservableObject
    {
        bool _isChecked;

        public string Text { get; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                OnPropertyChanged();
            }
        }

        public Toggle(string text)
        {
            Text = text;
        }

        public void SwitchToggle()
        {
            IsChecked = !IsChecked;
        }
    }
}
