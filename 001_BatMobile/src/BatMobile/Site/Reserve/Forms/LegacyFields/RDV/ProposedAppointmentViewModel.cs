/*
 * Wraps one Appointment in a bindable item for a list of proposed appointments, exposing its date,
 * times, state, wording and colours. Setters write straight into the shared Appointment, raise
 * notifications for the computed text and colour properties, and record a ModifyAppointment
 * tracking action. The parent AppointmentsFieldViewModel is shared state: its
 * AppointmentsCollection holds the sibling items, and making an item ClientAccepted first demotes
 * any accepted sibling to Waiting, then asks the parent to refresh selection and commentary. Three
 * commands delete the item after confirmation, open an edit popup, or open the appointment in the
 * calendar through the parent. NotifyChange lets the parent refresh selection-dependent colours
 * and command availability.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Services;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.OPR;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    public class ProposedAppointmentViewModel : ObservableObject
    {
        #region Private fields

        private Appointment _appointment;

        private AppointmentsFieldViewModel _appointmentsFieldViewModel;

        private ReserveOprModel _reserve;

        #endregion

        #region Public properties & fields

        public ObservableCollection<AppointmentStateViewModel> AppointmentStateViewModelCollection { get; set; }

        /// <summary>
        /// Both parent flags must hold; this gates OpenEditorCommand and is checked again inside
        /// OpenEditorAsync.
        /// </summary>
        public bool CanEdit => _appointmentsFieldViewModel.IsNotSubcontractorOrSelected && _appointmentsFieldViewModel.IsEditable;

        public string TextDate => Date.ToString("d");

        public string TextTime => StartTimeString + " - " + EndTimeString;

        /// <summary>
        /// On a TimeSpan, "hh" is the hours component (00 to 23) and the colon must be quoted as a
        /// literal, so 14:05 gives "14:05".
        /// </summary>
        public string StartTimeString => StartTime.ToString("hh':'mm");

        public string EndTimeString => EndTime.ToString("hh':'mm");

        /// <summary>
        /// While the parent has a selected appointment, a Waiting item shows the pendingFixed
        /// wording, and the same condition turns the three colours below orange.
        /// </summary>
        public string StateLabel => _appointmentsFieldViewModel.AppointmentSelected != null && State.AppointmentState == AppointmentStateEnum.Waiting ? Wording.Business.pendingFixed : State.StateLabel;

        /// <summary>
        /// Depends only on the state, so NotifyChange does not refresh it.
        /// </summary>
        public Color BackgroundColor => State.AppointmentState.GetBackgroundColor();

        public Color ClickTextColor => State.AppointmentState.GetClickTextColor();

        public Color ClickBackgroundColor => _appointmentsFieldViewModel.AppointmentSelected != null && State.AppointmentState == AppointmentStateEnum.Waiting ? Color.Orange : State.AppointmentState.GetClickBackgroundColor();

        public Color TextColor => _appointmentsFieldViewModel.AppointmentSelected != null && State.AppointmentState == AppointmentStateEnum.Waiting ? Color.Orange : State.AppointmentState.GetTextColor();

        public Color BorderColor => _appointmentsFieldViewModel.AppointmentSelected != null && State.AppointmentState == AppointmentStateEnum.Waiting ? Color.Orange : State.AppointmentState.GetBorderColor();

        /// <summary>
        /// The equality check keeps a re-set of the same date from raising notifications or a
        /// tracking action.
        /// </summary>
        public DateTime Date
        {
            get => Appointment.Date;
            set
            {
                if (!Appointment.Date.Equals(value))
                {
                    Appointment.Date = value;
                    OnPropertyChanged();
                    OnPropertyChanged("TextDate");

                    SegmentAnalyticsService.TrackAction(TrackingAction.ModifyAppointment);
                }
            }
        }

        /// <summary>
        /// TextTime and StartTimeString are computed getters with no notifications of their own, so
        /// this setter raises them.
        /// </summary>
        public TimeSpan StartTime
        {
            get => Appointment.StartTime;
            set
            {
                if (value != Appointment.StartTime)
                {
                    Appointment.StartTime = value;
                    OnPropertyChanged();
                    OnPropertyChanged("StartTimeString");
                    OnPropertyChanged("TextTime");

                    SegmentAnalyticsService.TrackAction(TrackingAction.ModifyAppointment);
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
                    Appointment.EndTime = value;
                    OnPropertyChanged();
                    OnPropertyChanged("EndTimeString");
                    OnPropertyChanged("TextTime");

                    SegmentAnalyticsService.TrackAction(TrackingAction.ModifyAppointment);
                }
            }
        }

        /// <summary>
        /// The getter matches the stored enum to one of the three entries built in the constructor,
        /// so a picker bound here selects that same instance; FirstOrDefault returns null for any
        /// other state.
        /// </summary>
        public AppointmentStateViewModel State
        {
            get => AppointmentStateViewModelCollection.FirstOrDefault(vm => vm.AppointmentState == _appointment.State);
            set
            {
                // A null value or the current state is ignored, so no notification or tracking
                // occurs.
                if (value != null && value.AppointmentState != Appointment.State)
                {
                    // Accepted siblings are demoted through their own State setter; since the new
                    // value is Waiting, that call does not loop back here. A fresh instance is
                    // enough because only AppointmentState is compared.
                    if (value.AppointmentState == AppointmentStateEnum.ClientAccepted)
                    {
                        foreach (ProposedAppointmentViewModel app in _appointmentsFieldViewModel.AppointmentsCollection.Where(app => app.IsAccepted))
                        {
                            app.State = new AppointmentStateViewModel(AppointmentStateEnum.Waiting);
                        }
                    }

                    // The old state shows whether acceptance was gained or lost; either way the
                    // parent's selection must be refreshed.
                    AppointmentStateEnum tmpState = Appointment.State;
                    Appointment.State = value.AppointmentState;
                    OnPropertyChanged();
                    OnPropertyChanged("BackgroundColor");
                    OnPropertyChanged("ClickTextColor");
                    OnPropertyChanged("ClickBackgroundColor");
                    OnPropertyChanged("TextColor");
                    OnPropertyChanged("BorderColor");
                    OnPropertyChanged("StateLabel");

                    if (value.AppointmentState == AppointmentStateEnum.ClientAccepted || tmpState == AppointmentStateEnum.ClientAccepted)
                    {
                        _appointmentsFieldViewModel.NotifySelectedChange();
                    }
                    // Commentary is refreshed on every effective state change, not just acceptance
                    // changes.
                    _appointmentsFieldViewModel.NotifyCommentaryChange();

                    SegmentAnalyticsService.TrackAction(TrackingAction.ModifyAppointment);
                }
            }
        }

        /// <summary>
        /// Today's local midnight as UTC, the earliest date offered for editing.
        /// </summary>
        public DateTime MinDate => SolbeRia.XForms.SDK.Utils.DateTools.LocalTodayAtMidnightUtc();

        public Appointment Appointment
        {
            get => _appointment;
            set => _appointment = value;
        }

        public bool IsAccepted => Appointment.State == AppointmentStateEnum.ClientAccepted;

        public MutexAsyncCommand RemoveCommand { get; set; }

        public MutexAsyncCommand OpenEditorCommand { get; set; }

        public MutexAsyncCommand OpenAppointmentOnCalendarCommand { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Appointment must be assigned before IsAccepted is read. An appointment created as
        /// accepted demotes every other accepted sibling, matched by a different Id, to Waiting.
        /// </summary>
        public ProposedAppointmentViewModel(Appointment appointment, AppointmentsFieldViewModel appointmentFieldViewModel, ReserveOprModel reserve)
        {
            Appointment = appointment;
            _appointmentsFieldViewModel = appointmentFieldViewModel;
            _reserve = reserve;

            if (IsAccepted)
            {
                foreach (ProposedAppointmentViewModel app in _appointmentsFieldViewModel.AppointmentsCollection.Where(app => app.IsAccepted && app.Appointment.Id != appointment.Id))
                {
                    app.State = new AppointmentStateViewModel(AppointmentStateEnum.Waiting);
                }
            }
            if (IsAccepted)
            {
                _appointmentsFieldViewModel.NotifySelectedChange();
            }
            _appointmentsFieldViewModel.NotifyCommentaryChange();

            // These predicates are evaluated again when NotifyChange calls ChangeCanExecute.
            RemoveCommand = new MutexAsyncCommand(RemoveAsync, () => _appointmentsFieldViewModel.IsNotSubcontractorOrSelected);
            OpenEditorCommand = new MutexAsyncCommand(OpenEditorAsync, () => CanEdit);
            OpenAppointmentOnCalendarCommand = new MutexAsyncCommand(OpenAppointmentOnCalendarAsync, () => IsAccepted);

            // The three states offered for choice; State reads from this list, so it is only
            // usable after construction ends.
            AppointmentStateViewModelCollection = new ObservableCollection<AppointmentStateViewModel>
            {
                new AppointmentStateViewModel(AppointmentStateEnum.Waiting),
                new AppointmentStateViewModel(AppointmentStateEnum.ClientRefused),
                new AppointmentStateViewModel(AppointmentStateEnum.ClientAccepted),
            };
        }

        #endregion

        #region Private methods

        private async Task OpenEditorAsync()
        {
            // Checked again because the command only guards through its predicate, which can be
            // stale until NotifyChange runs.
            if (CanEdit)
            {
                await DisplayPopupService.Instance.PushPopupAsync(new AppointmentPopup(new AppointmentEditionViewModel(_appointmentsFieldViewModel, _reserve, Appointment)));
            }
        }

        private async Task OpenAppointmentOnCalendarAsync()
        {
            // Only enabled while this appointment is accepted; the parent decides whether to
            // create or open the event.
            await _appointmentsFieldViewModel.CreateOrOpenEvent(Appointment);
        }

        private async Task RemoveAsync()
        {
            // Nothing changes unless the user confirms in the main page dialog.
            if (await Application.Current.MainPage.DisplayAlert(Wording.Business.delete, Wording.Business.confirmElementDelete, Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                _appointmentsFieldViewModel.AppointmentsCollection.Remove(this);
                // Marks the parent field as modified so the removal is picked up.
                _appointmentsFieldViewModel.HasChanged = true;
                SegmentAnalyticsService.TrackAction(TrackingAction.DeleteAppointment);

                // IsAccepted still reads this item's Appointment after removal, so deleting the
                // accepted item refreshes the parent's selection.
                if (IsAccepted)
                {
                    _appointmentsFieldViewModel.NotifySelectedChange();
                }
                _appointmentsFieldViewModel.NotifyCommentaryChange();
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Refreshes only the properties that depend on the parent's selection, plus the three
        /// commands' enabled state, when that selection or the edit flags change.
        /// </summary>
        public void NotifyChange()
        {
            OnPropertyChanged("BorderColor");
            OnPropertyChanged("ClickBackgroundColor");
            OnPropertyChanged("TextColor");
            OnPropertyChanged("StateLabel");

            OpenEditorCommand.ChangeCanExecute();
            OpenAppointmentOnCalendarCommand.ChangeCanExecute();
            RemoveCommand.ChangeCanExecute();
        }

        #endregion
    }
}
