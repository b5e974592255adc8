/*
 * Shows and edits a reserve's counter-reserve flag and description for one form tab, reading and
 * writing straight through to the wrapped ReserveOprModel. Each accepted change raises
 * PropertyChanged and then ValuesChanged, and the listener uses that to save. LoadVMAsync must run
 * before editing, because IsEditable starts false and gates the toggle command.
 */
using BatMobile.Modules;
using BatMobile.Site.Reserve.OPR;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.FormTabs
{
    public class ContreReserveTabViewModel : ObservableObject, ITabViewModel
    {
        ReserveOprModel _reserve;

        ModuleContext _moduleContext;

        public event EventHandler ValuesChanged;

        public string Description
        {
            get => _reserve.ContreReserveDescription;
            set
            {
                if (value != _reserve.ContreReserveDescription)
                {
                    _reserve.ContreReserveDescription = value;

                    // Non-empty text turns the flag on and null or empty text turns it off. The
                    // flag is only set when it differs, and when it does, its own setter also
                    // raises ValuesChanged, so one edit can raise it twice.
                    if (!string.IsNullOrEmpty(value))
                    {
                        if (!IsContreReserve)
                            IsContreReserve = true;
                    }
                    else
                    {
                        if (IsContreReserve)
                            IsContreReserve = false;
                    }

                    OnPropertyChanged(nameof(Description));
                    //déclenche l'enregistrement
                    ValuesChanged.Invoke(this, null);
                }
            }
        }

        public bool IsContreReserve
        {
            get => _reserve.IsContreReserve;
            set
            {
                // There is no equality check, so assigning the same value still raises both
                // notifications.
                _reserve.IsContreReserve = value;
                OnPropertyChanged(nameof(IsContreReserve));
                //déclenche l'enregistrement
                ValuesChanged.Invoke(this, null);
            }
        }

        protected bool _isEditable;
        public virtual bool IsEditable
        {
            get => _isEditable;
            // Makes bound controls re-query whether the toggle command can run.
            set { _isEditable = value; OnPropertyChanged(nameof(IsEditable)); SwitchIsCheckedCommand.ChangeCanExecute(); }
        }

        public bool IsLoaded { get; set; }

        public Command SwitchIsCheckedCommand { get; private set; }

        public ContreReserveTabViewModel(ReserveOprModel reserve, ModuleContext moduleContext)
        {
            _reserve = reserve;
            _moduleContext = moduleContext;
            // The command runs only while IsEditable is true, and it inverts the flag.
            SwitchIsCheckedCommand = new Command(SiwtchIsChecked, () => IsEditable);
        }

        private void SiwtchIsChecked()
        {
            IsContreReserve = !IsContreReserve;
        }

        public async Task LoadVMAsync()
        {
            // Awaits the root first, then passes it with the module and context to decide
            // editability.
            IsEditable = await _reserve.CanEditReserveAsync(await _reserve.GetRootAsync(), _reserve.GetModule(), _moduleContext);
        }
    }
}
