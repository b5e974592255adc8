/*
 * Wraps one export success option for a bindable selection list: it gives the option's display
 * text and a selected flag that raises change notifications, and a command that flips that flag on
 * each tap.
 */
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Export
{
    public class ExportSuccessOptionViewModel : ObservableObject
    {
        private bool _isSelected;

        public ExportSuccessOption Option { get; set; }

        /// <summary>
        /// Computed on every read, and setting Option raises no notification, so a bound view only
        /// shows a changed Option after it reads this again.
        /// </summary>
        public string Description => Option.ValueToString();

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public Command ToggleSelectionCommand { get; set; }

        public ExportSuccessOptionViewModel(ExportSuccessOption option)
        {
            this.Option = option;
            ToggleSelectionCommand = new Command(() => { this.IsSelected = !this.IsSelected; });
        }
    }
}
