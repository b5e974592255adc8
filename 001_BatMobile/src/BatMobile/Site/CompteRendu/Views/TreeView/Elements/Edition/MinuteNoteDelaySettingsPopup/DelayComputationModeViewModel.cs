/*
 * Wraps one delay computation mode as an item in a selectable list. It exposes the mode's label,
 * two localized info texts chosen by mode, and a selection flag that raises change notifications.
 * The info texts are recomputed from Mode on every read, and Mode is set only in the constructor.
 */
using BatMobile.Site.CompteRendu.Models.Elements;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition.MinuteNoteDelaySettingsPopup
{
    public class DelayComputationModeViewModel : ObservableObject
    {
        #region Attributes

        private bool _isSelected;

        #endregion

        #region Properties

        public DelayComputationMode Mode { get; private set; }

        public string Label => Mode.ModeToString();

        /// <summary>
        /// These texts raise no change notification, since Mode does not change after construction.
        /// </summary>
        public string TaskDoneInfo => GetTaskDoneInfo();

        public string TaskToDoInfo => GetTaskToDoInfo();

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // This fires on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        #endregion

        public DelayComputationModeViewModel(DelayComputationMode mode, bool isSelected)
        {
            Mode = mode;
            // Assigning through the setter raises a notification during construction too.
            IsSelected = isSelected;
        }

        #region methods

        private string GetTaskDoneInfo()
        {
            switch (Mode)
            {
                case DelayComputationMode.Auto:
                    return Wording.Minutes.delayAutoDoneInfo;

                case DelayComputationMode.Custom:
                    return Wording.Minutes.delayCustomDateDoneInfo;
            }

            // Modes other than Auto and Custom give an empty text rather than an error.
            return string.Empty;
        }

        private string GetTaskToDoInfo()
        {
            switch (Mode)
            {
                case DelayComputationMode.Auto:
                    return Wording.Minutes.delayAutoInfo;

                case DelayComputationMode.Custom:
                    return Wording.Minutes.delayCustomDateInfo;
            }

            return string.Empty;
        }

        #endregion
    }
}
