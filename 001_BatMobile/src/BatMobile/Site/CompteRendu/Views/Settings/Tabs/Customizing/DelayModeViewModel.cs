/*
 * Pairs one WeekMode with a selection flag for a choice list. ModeName is computed from
 * ModeToString on each read, and IsSelected notifies on every set, even when the value does not
 * change.
 */
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.Customizing
{
    public class DelayModeViewModel : ObservableObject
    {
        public WeekMode DelayMode { get; set; }

        public string ModeName => DelayMode.ModeToString();

        bool _isSelected = false;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public DelayModeViewModel(WeekMode mode)
        {
            DelayMode = mode;
        }
    }
}
