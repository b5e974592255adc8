using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Controls.Calendar;
using BatMobile.SDK.Controls.NumberEditionPopup;
using BatMobile.Services;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Models;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Utils;
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using static BatMobile.Database.Accessors.MinutesAccessor;
using static BatMobile.Site.CompteRendu.Elements.MinuteNoteStateExtension;
using static BatMobile.Site.CompteRendu.Elements.MinuteNoteTypeExtension;
using static BatMobile.Site.CompteRendu.Models.Elements.PhotoSizeExtensions;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
    /// <summary>
    /// Line edition viewmodel.
    /// </summary>
    public class MinuteElementNoteEditionViewModel : MinuteNoteEditionViewModelBase
    {

        #region Member Fields

        private int _initialReminder;
        private int _delay;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the picture size options.
        /// </summary>
        /// <value>The picture size options.</value>
        public ObservableCollection<DropDownItem> PictureSizeOptions { get; set; }

        /// <summary>
        /// Gets or sets the state options.
        /// </summary>
        /// <value>The state options.</value>
        public ObservableCollection<DropDownItem> StateOptions { get; set; }

        /// <summary>
        /// Gets or sets the element type.
        /// </summary>
        /// <value>The type.</value>
        public MinuteNoteType Type
        {
            get => Clone.Type;
            set
            {
                Clone.Type = value;

                OnPropertyChanged(nameof(Type));
                OnPropertyChanged(nameof(IsTask));
                OnPropertyChanged(nameof(IsDone));
                OnPropertyChanged(nameof(IsInProgress));
                OnPropertyChanged(nameof(IsInProgressOrDone));
                OnPropertyChanged(nameof(StateColor));
                OnPropertyChanged(nameof(StateLabel));
            }
        }

        /// <summary>
        /// Gets or sets the completion.
        /// </summary>
        /// <value>The completion.</value>
        public double Completion
        {
            get => Clone.Completion;
            set
            {
                Clone.Completion = value;
                // Any value set here marks the completion as filled in. Going back to the "-"
                // display needs HasCompletion set to false on its own.
                HasCompletion = true;
                OnPropertyChanged(nameof(Completion));
            }
        }

        /// <summary>
        /// Gets or sets have completion.
        /// </summary>
        /// <value>The have completion.</value>
        public bool HasCompletion
        {
            get => Clone.HasCompletion;
            set
            {
                Clone.HasCompletion = value;
                OnPropertyChanged(nameof(HasCompletion));
                OnPropertyChanged(nameof(CompletionState));
            }
        }

        /// <summary>
        /// Gets the state of the completion.
        /// </summary>
        /// <value>The state of the completion.</value>
        public string CompletionState
        {
            get
            {
                // Without a completion value the label shows "-%" instead of a number, so an unset
                // value is not mistaken for 0%.
                return (HasCompletion ? Completion.ToString() : "-") + "%";
            }
        }

        /// <summary>
        /// Gets or sets the reminder.
        /// </summary>
        /// <value>The reminder.</value>
        public int Reminder
        {
            get => Clone.Reminder;
            set
            {
                // Negative reminders are dropped silently, and no change is raised, so the bound
                // view keeps its old value.
                if (value >= 0)
                {
                    Clone.Reminder = value;
                    OnPropertyChanged(nameof(Reminder));
                    OnPropertyChanged(nameof(HasReminderChanged));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether has reminder changed.
        /// </summary>
        /// <value>The has reminder changed.</value>
        public bool HasReminderChanged
        {
            // This compares with the reminder taken when the editor was built, so it does not
            // reflect later saves.
            get => !(Reminder == _initialReminder);
        }

        /// <summary>
        /// Gets or sets the size of the picture.
        /// </summary>
        /// <value>The size of the picture.</value>
        public PhotoSize PictureSize
        {
            get => Clone.PicturesSize;
            set
            {
                Clone.PicturesSize = value;
                OnPropertyChanged(nameof(PictureSize));
            }
        }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        /// <value>The start date.</value>
        public DateTime StartDate
        {
            get => Clone.StartDate;
            set
            {
                Clone.StartDate = value;
                OnPropertyChanged(nameof(StartDate));
                if (State == MinuteNoteState.Done)
                {
                    // Moving the actual start date changes the computed delay only once the task
                    // is Done; in other states the delay does not depend on it here.
                    ComputeDelayAsync();
                }
            }
        }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        /// <value>The start date.</value>
        public DateTime ExpectedStartDate
        {
            get => Clone.ExpectedStartDate;
            set
            {
                Clone.ExpectedStartDate = value;
                OnPropertyChanged(nameof(ExpectedStartDate));
            }
        }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        /// <value>The end date.</value>
        public DateTime ExpectedEndDate
        {
            get => Clone.ExpectedEndDate;
            set
            {
                Clone.ExpectedEndDate = value;
                OnPropertyChanged(nameof(ExpectedEndDate));
                ComputeDelayAsync();
            }
        }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        /// <value>The end date.</value>
        public DateTime EndDate
        {
            get => Clone.EndDate;
            set
            {
                Clone.EndDate = value;
                OnPropertyChanged(nameof(EndDate));
                ComputeDelayAsync();
            }
        }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        /// <value>The creation date.</value>
        public DateTime CreationDate
        {
            get => Clone.CreationDate;
            set
            {
                Clone.CreationDate = value;
                OnPropertyChanged(nameof(CreationDate));
                OnPropertyChanged(nameof(CreationDateString));
            }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public MinuteNoteState State
        {
            get => Clone.State;
            set
            {
                // Picking a state on a plain note turns it into a task, because only tasks have a
                // state. A note has no state of its own to show.
                Clone.State = value;
                if (Type == MinuteNoteType.Note)
                {
                    Type = MinuteNoteType.Task;
                }
                OnPropertyChanged(nameof(State));
                OnPropertyChanged(nameof(StateColor));
                OnPropertyChanged(nameof(StateLabel));
                OnPropertyChanged(nameof(IsInProgress));
                OnPropertyChanged(nameof(IsDone));
                OnPropertyChanged(nameof(IsInProgressOrDone));
                // A finished task cannot stay urgent, so the urgent flag is cleared whenever the
                // state becomes Done. It is not restored if the state is changed back.
                if (value == MinuteNoteState.Done)
                {
                    IsUrgent = false;
                }
                // This call is not awaited, so Delay is updated later, after the setter has
                // returned. Several date or state changes in a row can finish out of order.
                ComputeDelayAsync();
            }
        }

        /// <summary>
        /// Gets the color of the state.
        /// </summary>
        /// <value>The color of the state.</value>
        public Color StateColor
        {
            get
            {
                return Type == MinuteNoteType.Task ? State.ToColor() : (Color) Xamarin.Forms.Application.Current.Resources["MinuteNoteColor"];
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is urgent.
        /// </summary>
        /// <value><c>true</c> if this instance is urgent; otherwise, <c>false</c>.</value>
        public bool IsUrgent
        {
            get => Clone.IsUrgent;
            set
            {
                Clone.IsUrgent = value;
                OnPropertyChanged(nameof(IsUrgent));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is pm.
        /// </summary>
        /// <value><c>true</c> if this instance is pm; otherwise, <c>false</c>.</value>
        public bool PM
        {
            get => Clone.PM;
            set
            {
                Clone.PM = value;
                OnPropertyChanged(nameof(PM));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dates filled in week mode.
        /// </summary>
        /// <value><c>true</c> if this instance is dates as week; otherwise, <c>false</c>.</value>
        public bool DatesAsWeek
        {
            get => Clone.DateFormat == SolbeRia.XForms.SDK.Utils.DateFormat.Week;
        }

        /// <summary>
        /// Gets the type of the calendar date.
        /// </summary>
        /// <value>The type of the calendar date.</value>
        public CalendarDateMode CalendarDateType
        {
            get => DatesAsWeek ? CalendarDateMode.Week : CalendarDateMode.Day;
        }
        /// <summary>
        /// Gets or sets the delay.
        /// </summary>
        /// <value>The delay.</value>
        public int Delay
        {
            get => _delay;
            set
            {
                _delay = value;
                OnPropertyChanged(nameof(Delay));
                OnPropertyChanged(nameof(IsLate));
            }
        }

        /// <summary>
        /// Gets the delay suffix.
        /// </summary>
        /// <value>The delay suffix.</value>
        public string DelaySuffix
        {
            get => DatesAsWeek ? Minutes.weekLetter : Minutes.dayLetter;
        }

        /// <summary>
        /// Gets or sets the type of the delay computation.
        /// </summary>
        /// <value>The type of the delay computation.</value>
        public DelayComputationMode DelayComputationMode
        {
            get => Clone.DelayComputationMode;
            set
            {
                // The setter only acts on a real change, which avoids a new delay computation when
                // the same mode is chosen again.
                if (value != Clone.DelayComputationMode)
                {
                    Clone.DelayComputationMode = value;

                    OnPropertyChanged(nameof(DelayComputationMode));
                    OnPropertyChanged(nameof(IsDelayComputationModeCustom));
                    ComputeDelayAsync();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is delay computation mode custom.
        /// </summary>
        /// <value>The is delay computation mode custom.</value>
        public bool IsDelayComputationModeCustom
        {
            get => DelayComputationMode == DelayComputationMode.Custom;
        }

        /// <summary>
        /// Gets or sets the custom delay reference date.
        /// </summary>
        /// <value>The custom start date.</value>
        public DateTime CustomDelayReferenceDate
        {
            get => Clone.CustomDelayReferenceDate;
            set
            {
                // The same guard against recomputing when the date does not change applies here.
                if (value != Clone.CustomDelayReferenceDate)
                {
                    Clone.CustomDelayReferenceDate = value;
                    OnPropertyChanged(nameof(CustomDelayReferenceDate));
                    ComputeDelayAsync();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is late.
        /// </summary>
        /// <value><c>true</c> if this instance is late; otherwise, <c>false</c>.</value>
        public bool IsLate
        {
            // A delay of zero or less means on time or early, so it is not shown as late.
            get => Delay > 0;
        }

        /// <summary>
        /// Gets the state label.
        /// </summary>
        /// <value>The state label.</value>
        public string StateLabel
        {
            // Tasks show their state as the label, while notes show their type.
            get => IsTask ? State.StateToString() : Type.TypeToString();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is task.
        /// </summary>
        /// <value><c>true</c> if this instance is task; otherwise, <c>false</c>.</value>
        public bool IsTask
        {
            get => Type == MinuteNoteType.Task;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is in progress.
        /// </summary>
        /// <value><c>true</c> if this instance is in progress; otherwise, <c>false</c>.</value>
        public bool IsInProgress
        {
            get => IsTask && State == MinuteNoteState.InProgress;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is done.
        /// </summary>
        /// <value><c>true</c> if this instance is done; otherwise, <c>false</c>.</value>
        public bool IsDone
        {
            get => IsTask && State == MinuteNoteState.Done;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is in progress or done.
        /// </summary>
        /// <value><c>true</c> if this instance is in progress or done; otherwise, <c>false</c>.</value>
        public bool IsInProgressOrDone
        {
            // IsInProgress already requires IsTask, so this is true exactly for tasks that are in
            // progress or done.
            get => (IsTask && IsInProgress) || IsDone;
        }

        /// <summary>
        /// Gets the creation date string.
        /// </summary>
        /// <value>The creation date string.</value>
        public string CreationDateString
        {
            get => CreationDate.ToString("d");
        }

        /// <summary>
        /// Gets the edit completion command.
        /// </summary>
        /// <value>The edit completion command.</value>
        public MutexAsyncCommand EditCompletionCommand { get; private set; }

        /// <summary>
        /// Gets the edit reminder command.
        /// </summary>
        /// <value>The edit reminder command.</value>
        public MutexAsyncCommand EditReminderCommand { get; private set; }

        /// <summary>
        /// Gets the open delay settings command.
        /// </summary>
        /// <value>The open delay settings command.</value>
        public MutexAsyncCommand OpenDelaySettingsCommand { get; private set; }

        /// <summary>
        /// Gets the switch urgent command.
        /// </summary>
        /// <value>The switch urgent command.</value>
        public Command SwitchUrgentCommand { get; private set; }

        /// <summary>
        /// Gets the switch resume command.
        /// </summary>
        /// <value>The switch resume command.</value>
        public Command SwitchPMCommand { get; private set; }

        /// <summary>
        /// Gets the reset reminder command.
        /// </summary>
        /// <value>The reset reminder command.</value>
        public Command ResetReminderCommand { get; private set; }

        /// <summary>
        /// Gets the switch dates mode command.
        /// </summary>
        /// <value>The switch dates mode command.</value>
        public MutexAsyncCommand SwitchDatesModeCommand { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition.MinuteElementNoteEditionViewModel"/> class.
        /// </summary>
        /// <param name="initialElementVM">Initial element view model.</param>
        /// <param name="section">Section.</param>
        /// <param name="subSection">Sub section.</param>
        /// <param name="isNoteStateEnabled">If set to <c>true</c> is note state enabled.</param>
        /// <param name="canDeleteElement">If set to <c>true</c> can delete element.</param>
        public MinuteElementNoteEditionViewModel(MinuteElementNoteViewModel initialElementVM, MinuteSection section, MinuteSubSectionWithElements subSection, bool isNoteStateEnabled = true, bool canDeleteElement = true) : base(initialElementVM, section, subSection, canDeleteElement)
        {
            // The reminder is captured once here. ResetReminder returns to it and
            // HasReminderChanged compares against it.
            _initialReminder = initialElementVM.Reminder;

            SwitchUrgentCommand = new Command(() => IsUrgent = !IsUrgent);

            SwitchPMCommand = new Command(() => PM = !PM);

            EditCompletionCommand = new MutexAsyncCommand(EditCompletionAsync);

            EditReminderCommand = new MutexAsyncCommand(EditReminderAsync);

            ResetReminderCommand = new Command(ResetReminder);

            SwitchDatesModeCommand = new MutexAsyncCommand(SwitchDatesModeAsync);

            OpenDelaySettingsCommand = new MutexAsyncCommand(OpenDelaySettingsAsync);

            PictureSizeOptions = new ObservableCollection<DropDownItem>
            {
                new DropDownItem(PhotoSize.Large.PhotoSizeToString(), new Command(()=>PictureSize = PhotoSize.Large)),
                new DropDownItem(PhotoSize.Medium.PhotoSizeToString(), new Command(()=>PictureSize = PhotoSize.Medium)),
                new DropDownItem(PhotoSize.Small.PhotoSizeToString(), new Command(()=>PictureSize = PhotoSize.Small))
            };

            StateOptions = new ObservableCollection<DropDownItem>
            {
                new DropDownItem(MinuteNoteState.Todo.StateToString(), new Command(()=> State = MinuteNoteState.Todo)),
                new DropDownItem(MinuteNoteState.InProgress.StateToString(), new Command(()=>State = MinuteNoteState.InProgress)),
                new DropDownItem(MinuteNoteState.Done.StateToString(), new Command(()=>State = MinuteNoteState.Done))
            };

            // The entry that turns a task back into a plain note is offered only when the caller
            // allows note state.
            if (isNoteStateEnabled)
            {
                // Choosing this entry changes only the Type, so the stored State is kept and comes
                // back if the note becomes a task again.
                StateOptions.Add(new DropDownItem(MinuteNoteType.Note.TypeToString(), new Command(() => Type = MinuteNoteType.Note)));
            }

            // This builds the delete, copy and date-mode entries from the state that has just been
            // set up.
            RefreshSecondaryOptions();
        }

        #endregion

        #region Commands

        private async Task OpenDelaySettingsAsync()
        {
            var viewModel = new MinuteNoteDelaySettingsPopup.MinuteNoteDelaySettingsViewModel(this);

            await viewModel.EditAsync();
        }

        private async Task SwitchDatesModeAsync()
        {
            // This toggles the format. Day becomes Week and Week becomes Day. DatesAsWeek reads
            // the old value before the assignment.
            Clone.DateFormat = DatesAsWeek ? SolbeRia.XForms.SDK.Utils.DateFormat.Day : SolbeRia.XForms.SDK.Utils.DateFormat.Week;

            // The calendar mode and the delay suffix are derived from DateFormat and have no
            // setter that raises their change, so they are raised here by hand.
            OnPropertyChanged(nameof(CalendarDateType));
            OnPropertyChanged(nameof(DelaySuffix));
            // The secondary option for switching the dates mode carries a label and icon that
            // depend on DatesAsWeek, so the list is rebuilt to show the new mode.
            RefreshSecondaryOptions();

            // The chosen format is also saved as the preference, so later notes can start in the
            // same mode.
            SiteMinutePreferences preferences = await MinutesAccessor.GetOrCreateMinutePreferencesAsync();
            preferences.DateFormat = Clone.DateFormat;
            await preferences.SaveForImport();
            // A delay counted in days and one counted in weeks differ, so the delay is recomputed
            // in the new unit. For example, 14 days late shows as 2 weeks.
            ComputeDelayAsync();
        }

        private void ResetReminder()
        {
            Reminder = _initialReminder;
            // Raising the change again covers the case where Reminder was already equal to the
            // initial value, because the setter then still raises it. It also covers a negative
            // initial value, which the setter would ignore.
            OnPropertyChanged(nameof(HasReminderChanged));
        }

        private async Task EditCompletionAsync()
        {
            // The popup caps the value at 100, and setting it also marks the completion as filled
            // in.
            Completion = await new NumberEditionViewModel(Completion, maximalValue: 100, unit: "%").EditNumberAsync();
        }

        private async Task EditReminderAsync()
        {
            // The edited value is truncated to int. A negative result is ignored by the Reminder
            // setter.
            Reminder = (int)await new NumberEditionViewModel(Reminder, maximalValue: 100).EditNumberAsync();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Initializes the secondary options.
        /// </summary>
        protected override void InitSecondaryOptions()
        {
            // Delete is offered only when its command can run at the moment the list is built. A
            // later change in that state needs RefreshSecondaryOptions.
            if (DeleteNoteCommand?.CanExecute(null) ?? false)
            {
                SecondaryOptions.Add(new DropDownItem(Business.delete, DeleteNoteCommand) { Icon = "\uF2ED" });
            }
            SecondaryOptions.Add(new DropDownItem(Wording.Skeleton.copy, CopyNoteCommand) { Icon = "\uF24D" });
            // The label and icon describe the mode this entry switches to, which is the opposite
            // of the current one.
            SecondaryOptions.Add(new DropDownItem(DatesAsWeek ? Minutes.switchToDaysMode : Minutes.switchToWeeksMode, SwitchDatesModeCommand) { Icon = DatesAsWeek ? "\uF783" : "\uF784" });
            // The base entries are added after the ones here, so they appear below them.
            base.InitSecondaryOptions();
        }


        /// <summary>
        /// Loads the view model.
        /// </summary>
        /// <returns>The view model.</returns>
        protected override async Task LoadVMAsync()
        {
            await base.LoadVMAsync();
            // The delay needs the minute context that base loading provides, so it is computed
            // afterwards.
            await ComputeDelayAsync();
        }

        /// <summary>
        /// Computes the delay.
        /// </summary>
        protected async Task ComputeDelayAsync()
        {
            // Before LoadVMAsync has run there is no minute context, so the delay is left
            // unchanged. Date edits made before loading therefore do not update it.
            if (_minuteInfos != null)
            {
                Delay = await Clone.ComputeDelayAsync(_minuteInfos.SiteMinuteId);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens the editor.
        /// </summary>
        /// <returns>The editor.</returns>
        protected override async Task<MinuteElementEditionType> OpenEditorAsync()
        {
            // A new completion source is made on each opening, and the popup completes it with the
            // result of the edit. Awaiting its Task below keeps this method waiting until the
            // popup closes.
            _tcs = new TaskCompletionSource<MinuteElementEditionType>();
            _currentEditionPopup = new MinuteElementNoteEditionPopup(this);
            // The editor is loaded before the popup is pushed, and the delay is loaded after it.
            // This means the popup appears before the delay value is known.
            await _currentEditionPopup.LoadEditorAsync();
            await DisplayPopupService.Instance.PushPopupAsync(_currentEditionPopup);
            await LoadVMAsync();
            MinuteElementEditionType res = await _tcs.Task;
            // Unload runs only after the popup has given its result, whichever edition type that
            // is.
            Unload();
            return res;
        }

        /// <summary>
        /// Edit this instance.
        /// </summary>
        public override async Task<MinuteElementEditionType> EditAsync()
        {
            _isCreation = false;
            return await OpenEditorAsync();
        }

        /// <summary>
        /// Create this instance.
        /// </summary>
        public override async Task<MinuteElementEditionType> CreateAsync()
        {
            _isCreation = true;
            return await OpenEditorAsync();
        }

        #endregion
    }
}
