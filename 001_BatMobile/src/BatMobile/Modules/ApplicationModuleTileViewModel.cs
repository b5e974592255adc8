/*
 * View model for a module tile that carries an open command, plus an icon and title taken from the
 * module settings. It also exposes a secondary-selection flag and its inverse for binding.
 */
using Xamarin.Forms;

namespace BatMobile.Modules
{
    public class ApplicationModuleTileViewModel : ModuleSettingsViewModel
    {
        public Command OpenCommand { get; set; }
        private bool _isSecondarySelectionEnable;

        public string IconName => Model.Module.ModuleToLogoPath();
        public string Title => Name;
        /// <summary>
        /// Virtual defaults (empty completion text, not a GDC module) that derived tiles can
        /// override.
        /// </summary>
        public virtual string Completion => string.Empty;
        public virtual bool CompletionRunning { get; set; }
        public virtual bool IsGdcModule => false;

        public bool IsSecondarySelectionEnable
        {
            get => _isSecondarySelectionEnable;
            // Raises change notices for both the flag and its inverse, because the inverse is
            // computed and has no setter of its own to notify.
            set
            {
                _isSecondarySelectionEnable = value;
                OnPropertyChanged(nameof(IsSecondarySelectionEnable));
                OnPropertyChanged(nameof(IsSecondarySelectionDisable));
            }
        }
        public bool IsSecondarySelectionDisable => !IsSecondarySelectionEnable;

        public ApplicationModuleTileViewModel(ModuleSettings model , Command cmd, bool isSecondarySelectionEnable = false ) : base(model)
        {
            OpenCommand = cmd;
            // Assigning through the property setter means the initial value also raises both
            // notifications.
            IsSecondarySelectionEnable = isSecondarySelectionEnable;
        }
    }
}
