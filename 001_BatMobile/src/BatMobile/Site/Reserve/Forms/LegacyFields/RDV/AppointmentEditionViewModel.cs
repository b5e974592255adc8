/*
 * View model behind the popup that adds or edits a single appointment's date, start and end times
 * and state. In edit mode it works on the result of `Clone()` on the given appointment; otherwise
 * it builds a default one. Start and end times exist in two linked forms, picker `TimeSpan`s and
 * half-hour slider doubles, and each setter updates the other form, with `_editedFromPicker`
 * stopping the round trip. `ValidateCommand` runs `ValidateAsync`, which rejects duplicate slots,
 * writes the result into the parent `AppointmentsFieldViewModel`, closes popups and, when the
 * state has just become `ClientAccepted`, has the parent create or open an event.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.Site.Reserve.OPR;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using System.Linq;
using BatMobile.Site.Models;
using BatMobile.Wording;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    public class AppointmentEditionViewModel : ObservableObject
    {

        #region event

        /// <summary>
        /// Raised instead of storing a start later than the end or an end earlier than the start,
        /// but only after construction; the sender is this view model and the args are null.
        /// </summary>
        public event EventHandler UnvalidTimeSelected;

        #endregion


        #region private fields

        private AppointmentsFieldViewModel _appointmentsFieldViewModel;

        /// <summary>
        /// Slider position in hours with half-hour steps, e.g. 13.5 for 13:30.
        /// </summary>
        private double _startDoubleTime;

        private double _endDoubleTime;

        //...for edit

        private Appointment _originalAppointment;

        private ReserveOprModel _reserve;

        #endregion


        #region public properties

        //...for view

        public bool IsNotSubcontractor => !_appointmentsFieldViewModel.IsSubcontractor;

        /// <summary>
        /// `State` looks up the entry matching `Appointment.State` here, so `State`, `CanEdit` and
        /// the colour properties depend on this list being filled; a state missing from the list
        /// gives a null `State`.
        /// </summary>
        public ObservableCollection<AppointmentStateViewModel> StatesList { get; set; }

        /// <summary>
        /// Only `Waiting` appointments are editable.
        /// </summary>
        public bool CanEdit => State.AppointmentState.Equals(AppointmentStateEnum.Waiting);

        public Color TextColor => State.AppointmentState.GetTextColor();

        public Color BackgroundColor => State.AppointmentState.GetBackgroundColor();

        public Color BorderColor => State.AppointmentState.GetBorderColor();

        public Color ClickBackgroundColor => State.AppointmentState.GetClickBackgroundColor();

        public DayOfWeek FirstDayOfWeek => DateTools.GetFirstDayOfWeek(false);

        /// <summary>Value stored as year-month-day of day-midnight in UTC</summary>
        public DateTime Date
        {
            get => Appointment.Date;
            set
            {
                // Writes straight into `Appointment` and notifies only on a real change.
                if (!Appointment.Date.Equals(value))
                {
                    Appointment.Date = value;
                    OnPropertyChanged();
                }
            }
        }

        public TimeSpan StartTime
        {
            get => Appointment.StartTime;
            set
            {
                if (value != Appointment.StartTime)
                {
                    // An equal start and end is allowed; only a strictly later start is rejected.
                    if (_isDataInitialized && value > EndTime)
                    {
                        // The rejected value is not stored and no property change is raised.
                        UnvalidTimeSelected?.Invoke(this, null);
                    }
                    else
                    {
                        // The flag keeps the `StartDoubleTime` setter from converting back: a
                        // picked 10:15 gives a slider value of 10.0, and without the flag
                        // `DoubleToTime` would overwrite the start with 10:00.
                        _editedFromPicker = true;
                        Appointment.StartTime = value;
                        StartDoubleTime = TimeToDouble(value);
                        OnPropertyChanged();
                        OnPropertyChanged(nameof(StartTimeString));
                        _editedFromPicker = false;
                    }
                }
            }
        }

        public TimeSpan EndTime
        {
            get => Appointment.EndTime;
            set
            {
                if (value != Appointment.EndTime)
                {
                    // Mirror of the start check: an end equal to the start is accepted.
                    if (_isDataInitialized && value < StartTime)
                    {
                        UnvalidTimeSelected?.Invoke(this, null);
                    }
                    else
                    {
                        // Same guard as for `StartTime`, so a picked end such as 16:45 is not
                        // snapped to 16:30 through the slider value.
                        _editedFromPicker = true;
                        Appointment.EndTime = value;
                        EndDoubleTime = TimeToDouble(value);
                        OnPropertyChanged();
                        OnPropertyChanged(nameof(EndTimeString));
                        _editedFromPicker = false;
                    }
                }
            }
        }

        /// <summary>
        /// Slider path: 13.7 is stored, then `StartTime` becomes 13:30, whose setter writes 13.5
        /// back here under the flag, so the slider settles on the half-hour step.
        /// </summary>
        public double StartDoubleTime
        {
            get => _startDoubleTime;
            set
            {
                if (value != _startDoubleTime)
                {
                    _startDoubleTime = value;

                    if (!_editedFromPicker)
                    {
                        //...set the StartTime only if we slide the bar, not when we edit by the picker.
                        StartTime = DoubleToTime(value);
                    }
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Same slider-to-time flow as `StartDoubleTime`, applied to the end time.
        /// </summary>
        public double EndDoubleTime
        {
            get => _endDoubleTime;
            set
            {
                if (value != _endDoubleTime)
                {
                    _endDoubleTime = value;
                    if (!_editedFromPicker)
                    {
                        //...set the EndTime only if we slide the bar, not when we edit by the picker.
                        EndTime = DoubleToTime(value);
                    }
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Resolved on each read from `StatesList` by the appointment's current state.
        /// </summary>
        public AppointmentStateViewModel State
        {
            get => StatesList.FirstOrDefault(vm => vm.AppointmentState == Appointment.State);
            set
            {
                // Null or unchanged states are ignored; otherwise every colour and `CanEdit`
                // notification is raised because they all derive from the state.
                if (value != null && !value.AppointmentState.Equals(Appointment.State))
                {
                    Appointment.State = value.AppointmentState;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(BackgroundColor));
                    OnPropertyChanged(nameof(TextColor));
                    OnPropertyChanged(nameof(ClickBackgroundColor));
                    OnPropertyChanged(nameof(BorderColor));
                    OnPropertyChanged(nameof(CanEdit));
                }
            }
        }

        public DateTime MinDate => DateTools.LocalTodayAtMidnightUtc();

        public Appointment Appointment { get; set; }

        public MutexAsyncCommand ValidateCommand { get; set; }

        /// <summary>
        /// The colon is escaped for `TimeSpan` formatting; 9:05 gives "09:05". These strings are
        /// also what `AppointmentAlreadyExist` compares.
        /// </summary>
        public string StartTimeString => StartTime.ToString(@"hh\:mm");

        public string EndTimeString => EndTime.ToString(@"hh\:mm");

        public bool EditMode => _originalAppointment != null;

        public string PopupTitle => EditMode ? Business.appointmentEdit : Business.appointmentAdd;

        private bool _editedFromPicker = false;
        private bool _isDataInitialized = false;
        #endregion

        public AppointmentEditionViewModel(
            AppointmentsFieldViewModel appointmentsFieldViewModel,
            ReserveOprModel reserve,
            Appointment originalAppointment = null)
        {
            _appointmentsFieldViewModel = appointmentsFieldViewModel;
            _reserve = reserve;

            //...for edit
            if (originalAppointment != null)
            {
                _originalAppointment = originalAppointment;
                // Edits go to the clone, while `_originalAppointment` is kept to find the matching
                // list item and to compare the slot during validation.
                Appointment = _originalAppointment.Clone();
            }
            else
            {
                //...default init values
                var today = DateTools.LocalTodayAtMidnightUtc();
                // Defaults to tomorrow, or the coming Monday when today is Friday, from 14:00 to
                // 16:00, in the `Waiting` state.
                Appointment = new Appointment(
                    today.DayOfWeek.Equals(DayOfWeek.Friday) ? today.AddDays(3) : today.AddDays(1),
                    new TimeSpan(14, 0, 0),
                    new TimeSpan(16, 0, 0),
                    AppointmentStateEnum.Waiting
                );
            }

            // Setting the slider values here also passes them back through `DoubleToTime`, so
            // edited times are snapped to half hours: 14:20 becomes 14.0 and then 14:00, 14:45
            // becomes 14:30. `_isDataInitialized` is still false, so no ordering check runs.
            StartDoubleTime = TimeToDouble(StartTime);
            EndDoubleTime = TimeToDouble(EndTime);

            ValidateCommand = new MutexAsyncCommand(ValidateAsync);

            StatesList = new ObservableCollection<AppointmentStateViewModel>
            {
                new AppointmentStateViewModel(AppointmentStateEnum.Waiting),
                new AppointmentStateViewModel(AppointmentStateEnum.ClientRefused),
                new AppointmentStateViewModel(AppointmentStateEnum.ClientAccepted),
            };
            // Set last so the constructor's own writes skip the start/end ordering check.
            _isDataInitialized = true;
        }

        #region Command methods

        private async Task ValidateAsync()
        {
            // True when the appointment is new or was not already accepted, and its state is now
            // `ClientAccepted`.
            var justSetToAccepted = ((_originalAppointment != null
                                      && _originalAppointment.State !=
                                      AppointmentStateEnum.ClientAccepted)
                                     || _originalAppointment == null)
                                    && State.AppointmentState == AppointmentStateEnum.ClientAccepted;

            // If the parent already has a selected appointment, the user must confirm; answering
            // no returns with nothing saved and the popup left open.
            if ((justSetToAccepted && _appointmentsFieldViewModel.AppointmentSelected != null) &&
                !await Application.Current.MainPage.DisplayAlert(Business.appointmentTitle,
                    string.Format(Business.appointmentAlreadySelected, Date.ToString(@"d"),
                        StartTimeString + " - " + EndTimeString),
                    BatMobile.Wording.Skeleton.yes, BatMobile.Wording.Skeleton.no))
            {
                return;
            }

            if (!AppointmentAlreadyExist())
            {
                if (EditMode)
                {
                    //...update the corresponding appointmentVM with the edited appointment
                    var correspondingVM =
                        _appointmentsFieldViewModel.AppointmentsCollection.FirstOrDefault(app =>
                            app.Appointment.Equals(_originalAppointment));
                    // When no item matches, nothing is updated or flagged, yet the popups are
                    // still closed below.
                    if (correspondingVM != null)
                    {
                        correspondingVM.State = State;
                        correspondingVM.Date = Date;
                        correspondingVM.StartTime = StartTime;
                        correspondingVM.EndTime = EndTime;
                        _appointmentsFieldViewModel.HasChanged = true;
                    }
                }
                else
                {
                    //...add a new appointmentVM
                    _appointmentsFieldViewModel.AddAppointment(Appointment);
                    _appointmentsFieldViewModel.HasChanged = true;
                }

                // Popups are closed before the event step, which only runs for a newly accepted
                // appointment.
                await DisplayPopupService.Instance.CloseAllPopupAsync();

                if (justSetToAccepted)
                {
                    await _appointmentsFieldViewModel.CreateOrOpenEvent(Appointment);
                }
            }
            else
            {
                // On a duplicate slot nothing is saved and the popup stays open.
                await Application.Current.MainPage.DisplayAlert(Business.appointmentExist, "", Wording.Skeleton.ok);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// For an edit whose date, start and end all match the original, this returns false so the
        /// item does not clash with itself, for example when only the state changed. Otherwise it
        /// compares the short date and the hh:mm strings with every item in the parent collection.
        /// </summary>
        private bool AppointmentAlreadyExist()
        {
            //returns false if the datetime is equals to the one of the original appointment/ else returns if the new datetime is existing
            return _originalAppointment != null
                   && (_originalAppointment.Date.Equals(Date)
                       && _originalAppointment.StartTime.Equals(StartTime)
                       && _originalAppointment.EndTime.Equals(EndTime))
                       ? false
                       : _appointmentsFieldViewModel.AppointmentsCollection.Any(a =>
                           a.TextDate.Equals(Date.ToString(@"d")) && a.StartTimeString.Equals(StartTimeString) &&
                           a.EndTimeString.Equals(EndTimeString));
        }

        /// <summary> 10=10h. 13.5=13h30 .</summary>
        private TimeSpan DoubleToTime(double time)
        {
            // Anything below half an hour is dropped: 13.4 gives 13:00, 13.7 gives 13:30.
            var hourDouble = Math.Floor(time);
            var difference = time - hourDouble;
            var minutes = difference >= 0.5 ? 30 : 0;

            return new TimeSpan((int) hourDouble, minutes, 0);
        }

        /// <summary> 10h=10. 13h30=13.5 .</summary>
        private double TimeToDouble(TimeSpan time)
        {
            // Only the `Hours` component is read, so whole days are ignored; 13:29 gives 13.0 and
            // 13:45 gives 13.5.
            var result = (double) time.Hours;
            if (time.Minutes >= 30)
            {
                result += 0.5;
            }

            return result;
        }

        #endregion
    }
}
