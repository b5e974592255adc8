/*
 * Runs a popup where the user picks how a note's delay is computed (one entry per
 * DelayComputationMode value) and, for custom mode, a reference date. The constructor builds the
 * mode list, marking the editor's current mode as selected. It seeds an editable date, then adds
 * quick date suggestions. Changes stay in this object until ValidateCommand copies the chosen mode
 * back into the MinuteElementNoteEditionViewModel, along with the date only in custom mode. Cancel
 * just closes the popup, and EditAsync shows a popup bound to this instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.Calendar;
using BatMobile.Services;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Skeleton;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition.MinuteNoteDelaySettingsPopup
{
    public class MinuteNoteDelaySettingsViewModel : ObservableObject
    {
        #region Fields

        private MinuteElementNoteEditionViewModel _noteEditionVM;
        private DateTime _editableDelayReferenceDate;
        private string _editableDelayReferenceDateString;

        #endregion

        #region Properties

        /// <summary>
        /// Recomputed on every read from the IsSelected flags; SelectMode keeps at most one entry
        /// flagged, and this yields null if none is.
        /// </summary>
        private DelayComputationModeViewModel _selectedMode => ModesList.FirstOrDefault(mode => mode.IsSelected);

        /// <summary>
        /// Unlike EditableDelayReferenceDate, this reads and writes the editor's stored date
        /// directly, so a set here takes effect without validation.
        /// </summary>
        public DateTime CustomDelayReferenceDate
        {
            get
            {
                return _noteEditionVM.CustomDelayReferenceDate;
            }
            set
            {
                _noteEditionVM.CustomDelayReferenceDate = value;
                OnPropertyChanged(nameof(CustomDelayReferenceDate));
            }
        }

        /// <summary>
        /// We have this variable to be able to toggle within the page between auto and custom
        /// without affecting the noteEditionVM statement in case of a cancellation
        /// </summary>
        public DateTime EditableDelayReferenceDate
        {
            get
            {
                return _editableDelayReferenceDate;
            }
            set
            {
                _editableDelayReferenceDate = value;
                OnPropertyChanged(nameof(EditableDelayReferenceDate));
                // Keeps the display string in step with the date, so every assignment, including
                // those from suggestions and the picker, refreshes the label.
                SetEditableDelayReferenceDateString();
            }
        }

        public string EditableDelayReferenceDateString
        {
            get
            {
                return _editableDelayReferenceDateString;
            }
            set
            {
                _editableDelayReferenceDateString = value;
                OnPropertyChanged(nameof(EditableDelayReferenceDateString));
            }
        }

        public ObservableCollection<DropDownItem> DatesSuggestions { get; private set; }

        public ObservableCollection<DelayComputationModeViewModel> ModesList { get; private set; }

        public Command<DelayComputationModeViewModel> SelectedModeCommand { get; private set; }

        public MutexAsyncCommand<MinuteNoteDelaySettingsPopup> ValidateCommand { get; private set; }

        public MutexAsyncCommand<MinuteNoteDelaySettingsPopup> CancelCommand { get; private set; }

        public MutexAsyncCommand PickDelayReferenceDateCommand { get; private set; }

        /// <summary>
        /// Falls back to false when no editor is attached, which selects the full date format and
        /// the day calendar mode.
        /// </summary>
        public bool DateAsWeek => _noteEditionVM?.DatesAsWeek ?? false;

        #endregion

        #region Constructor

        public MinuteNoteDelaySettingsViewModel(MinuteElementNoteEditionViewModel noteEditionVM)
        {
            _noteEditionVM = noteEditionVM;

            // Builds one entry per enum value; only the entry equal to the editor's current mode
            // starts selected.
            ModesList = new ObservableCollection<DelayComputationModeViewModel>(
                Enum.GetValues(typeof(DelayComputationMode))
                    .Cast<DelayComputationMode>()
                    .Select(dcm => new DelayComputationModeViewModel(dcm, _noteEditionVM.DelayComputationMode == dcm)));

            InitDelayReferenceDate();
            InitDatesSuggestions();
            
            SelectedModeCommand = new Command<DelayComputationModeViewModel>(SelectMode);
            ValidateCommand = new MutexAsyncCommand<MinuteNoteDelaySettingsPopup>(ValidateAsync);
            CancelCommand = new MutexAsyncCommand<MinuteNoteDelaySettingsPopup>(CancelAsync);
            PickDelayReferenceDateCommand = new MutexAsyncCommand(PickDelayReferenceDateAsync);
        }

        #endregion

        #region Private Methods

        private void SetEditableDelayReferenceDateString()
        {
            // Week format is used when the editor shows dates as weeks, otherwise the full format,
            // matching the calendar mode chosen in PickDelayReferenceDateAsync.
            EditableDelayReferenceDateString = (DateAsWeek ? DateFormat.Week : DateFormat.Full).GetDateToString(EditableDelayReferenceDate);
        }

        private void InitDatesSuggestions()
        {
            DatesSuggestions = new ObservableCollection<DropDownItem>();

            // The label joins the localized word for today with today's short date; choosing it
            // only changes the editable date, not the editor.
            DatesSuggestions.Add(new DropDownItem($"{BatMobile.Wording.Skeleton.today} ({ DateTools.LocalTodayAtMidnightUtc().ToString("d")})",
                                                                new Command(() => EditableDelayReferenceDate = DateTools.LocalTodayAtMidnightUtc()), null));

            // The expected end date is offered only when one is set, so the list holds one or two
            // suggestions.
            if (_noteEditionVM.ExpectedEndDate != ApplicationServices.NO_DATE_SELECTED)
            {
                DatesSuggestions.Add(new DropDownItem($"{_noteEditionVM.ExpectedEndDate.ToString("d")}",
                                                    new Command(() => EditableDelayReferenceDate = _noteEditionVM.ExpectedEndDate), null));
            }
        }

        private void InitDelayReferenceDate()
        {
            // Priority is the editor's saved custom date, then its expected end date, then today;
            // for example, with no custom date but an end date set, the popup opens on that end
            // date.
            if (_noteEditionVM.CustomDelayReferenceDate != ApplicationServices.NO_DATE_SELECTED)
            {
                EditableDelayReferenceDate = _noteEditionVM.CustomDelayReferenceDate;
            }
            else if (_noteEditionVM.ExpectedEndDate != ApplicationServices.NO_DATE_SELECTED)
            {
                EditableDelayReferenceDate = _noteEditionVM.ExpectedEndDate;
            }
            else
            {
                EditableDelayReferenceDate = DateTools.LocalTodayAtMidnightUtc();
            }
        }

        private async Task PickDelayReferenceDateAsync()
        {
            // Picking a date implies a custom reference, so auto mode is switched to custom first;
            // otherwise validating would discard the picked date.
            if (_selectedMode.Mode == DelayComputationMode.Auto)
            {
                SelectMode(ModesList.FirstOrDefault(mode => mode.Mode == DelayComputationMode.Custom));
            }

            DateTime? pickerRes = await CalendarServices.PickDateAsync(DateAsWeek? CalendarDateMode.Week : CalendarDateMode.Day, EditableDelayReferenceDate);
            // A null result from the picker keeps the previous date unchanged.
            EditableDelayReferenceDate = pickerRes ?? EditableDelayReferenceDate;
        }

        private void SelectMode(DelayComputationModeViewModel selectedMode)
        {
            foreach (var mode in ModesList)
            {
                // Flags only the passed entry; an entry not in the list, or null, leaves all of
                // them unselected.
                mode.IsSelected = mode == selectedMode;
            }
        }

        private async Task ValidateAsync(MinuteNoteDelaySettingsPopup popup)
        {         
            _noteEditionVM.DelayComputationMode = _selectedMode.Mode;
            // In auto mode the editor's stored custom date is left as it was, and the editable
            // date is dropped.
            if (_noteEditionVM.DelayComputationMode == DelayComputationMode.Custom)
            {
                _noteEditionVM.CustomDelayReferenceDate = EditableDelayReferenceDate;
            }
            await DisplayPopupService.Instance.ClosePopupAsync(popup);
        }

        private async Task CancelAsync(MinuteNoteDelaySettingsPopup popup)
        {
            // Nothing is written back, so the mode and date edits made in the popup are discarded.
            await DisplayPopupService.Instance.ClosePopupAsync(popup);
        }
        #endregion

        #region Public Methods

        public async Task EditAsync()
        {
            // Each call opens a new popup bound to this same instance, so edits left from an
            // earlier cancelled session are still shown.
            await DisplayPopupService.Instance.PushPopupAsync(new MinuteNoteDelaySettingsPopup(this));
        }

        #endregion
    }
}
