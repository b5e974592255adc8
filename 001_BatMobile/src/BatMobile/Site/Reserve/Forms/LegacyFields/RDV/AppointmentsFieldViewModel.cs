/*
 * Backs the appointments field of a reserve form. LoadVMAsync fetches the stored appointments,
 * wraps a clone of each in a ProposedAppointmentViewModel and loads the comment without marking a
 * change. Save diffs the current items against that loaded list by Id into removed, new and
 * updated sets and persists them with the comment, but only while HasChanged is true. The calendar
 * helpers build an event from the appointment's date, times and reserve details. They check read
 * permission, look for a matching event, then show it or offer to create it; when read access is
 * denied they open the system settings and retry once the app resumes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.OPR;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.PCL.SDK.Observable;
using Xamarin.Essentials;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    public class AppointmentsFieldViewModel : LegacyFieldViewModel
    {
        private string _commentary;
        private ReserveOprModel _reserve;
        private Appointments _appointments;
        private Appointment _appointmentToAddOnCalendarOnResume;
        /// <summary>
        /// Protected so the subcontractor subclass's HasChanged override can share this backing
        /// field.
        /// </summary>
        protected bool _hasChanged;

        public bool IsEditable { get;private set;}
        
        public ObservableCollectionExtended<ProposedAppointmentViewModel> AppointmentsCollection { get; set; }

        public bool IsSubcontractor => Session.CurrentUser.IsSubcontractor();

        /// <summary>
        /// Always true for a non-subcontractor; a subcontractor gets true only while no appointment
        /// is accepted. This is the create command's can-execute test.
        /// </summary>
        public bool IsNotSubcontractorOrSelected => !Session.CurrentUser.IsSubcontractor() || AppointmentSelected == null;

        /// <summary>
        /// False on an empty collection even though All would be true, so a comment is allowed only
        /// when at least one appointment exists and every one was refused.
        /// </summary>
        public bool AllowCommentary => AppointmentsCollection.Any() && AppointmentsCollection.All(a => a.State.AppointmentState == AppointmentStateEnum.ClientRefused);

        /// <summary>
        /// Returns the first accepted item, or null when none is accepted.
        /// </summary>
        public ProposedAppointmentViewModel AppointmentSelected => AppointmentsCollection.Where(a => a.IsAccepted).FirstOrDefault();

        public string Commentary
        {
            get => _commentary;
            set
            {
                // A change counts whenever the text differs, null being taken as empty; the load
                // in LoadVMAsync sets the backing field directly so it never marks the field as changed.
                if ((value ?? string.Empty) != (_commentary ?? string.Empty))
                {
                    HasChanged = true;
                }
                _commentary = value;
                OnPropertyChanged(nameof(Commentary));
            }
        }

        public virtual bool HasChanged
        {
            get => _hasChanged;
            set
            {
                _hasChanged = value;
                OnPropertyChanged(nameof(HasChanged));
            }
        }

        public MutexAsyncCommand CreateNewAppointmentCommand { get; set; }

        public AppointmentsFieldViewModel(IField field, SiteModel chantier, ReserveOprModel reserve, bool isEditable)
            : base(field, chantier, reserve)
        {
            IsEditable = isEditable;
            _reserve = reserve;
            // The can-execute lambda is re-evaluated only when ChangeCanExecute is called, which
            // NotifySelectedChange does.
            CreateNewAppointmentCommand = new MutexAsyncCommand(CreateNewAppointment, () => IsNotSubcontractorOrSelected);
            AppointmentsCollection = new ObservableCollectionExtended<ProposedAppointmentViewModel>();
            HasChanged = false;
        }

        private async Task CreateNewAppointment()
        {
            await DisplayPopupService.Instance.PushPopupAsync(new AppointmentPopup(new AppointmentEditionViewModel(this, _reserve)));
        }
        
        /// <summary>
        /// Builds the event text from the formatted reserve title and then, when not empty, the
        /// quoted Intitule, the quoted label of a parent PlanModel and the location. For example
        /// Intitule Leak, plan label Level 1 and location Kitchen append ` "Leak", "Level 1",
        /// Kitchen`. Creation and the existence check both use this text, so changing it stops
        /// older events from being found.
        /// </summary>
        private async Task<string> ComputeEventDescriptionAsync()
        {
            var eventDescription = String.Format(Wording.Business.reservePageTitle, _reserve.Number);
            eventDescription += string.IsNullOrEmpty(_reserve.Intitule) ? string.Empty : " \"" + _reserve.Intitule + "\"";
            if (await _reserve.GetParentProjectAsync() is PlanModel plan) eventDescription += string.IsNullOrEmpty(plan.Label) ? string.Empty : (", \"" + plan.Label) + "\"";
            eventDescription += string.IsNullOrEmpty(_reserve.Localisation) ? string.Empty : ", " + _reserve.Localisation;
            return eventDescription;
        }

        private async Task TryAddAppointmentToCalendar(Appointment appointment)
        {
            // Only a Denied read status diverts to the settings screen; any other status goes on
            // to AddAppointmentToCalendar, which requests write permission itself.
            var calendarAccess = await Permissions.CheckStatusAsync<Permissions.CalendarRead>();

            if (calendarAccess == PermissionStatus.Denied)
            {
                AppInfo.ShowSettingsUI();
                // The appointment is kept and the resume handler hooked so that the attempt can be
                // retried when the user returns from the settings screen.
                _appointmentToAddOnCalendarOnResume = appointment;
                App.OnAppResumed += OnAppResumed;
            }
            else
            {
                await AddAppointmentToCalendar(appointment);
            }
        }

        private async void OnAppResumed(object sender, EventArgs e)
        {
            // Unsubscribing first means each trip to the settings screen triggers at most one
            // retry.
            App.OnAppResumed -= OnAppResumed;
            if (_appointmentToAddOnCalendarOnResume != null)
            {
                var exists = await CheckIfEventExistsAsync(_appointmentToAddOnCalendarOnResume);
                // A null result means read access is still not granted, so neither branch runs.
                if (exists.GetValueOrDefault())
                {
                    await ShowEventInCalendarAsync(_appointmentToAddOnCalendarOnResume);
                }
                else if (exists == false)
                {
                    await AddAppointmentToCalendar(_appointmentToAddOnCalendarOnResume);
                }
            }
        }
        private async Task AddAppointmentToCalendar(Appointment appointment)
        {
            if (await SDK.Utils.Permissions.RequestPermission<Permissions.CalendarWrite>())
            {
                var eventDescription = await ComputeEventDescriptionAsync();
                var siteInfos = await (await _reserve.GetRootAsync()).GetSiteInfosAsync();
                // Start and end are the appointment date plus the hours and minutes of each time,
                // so a StartTime of 9:30 gives 09:30 on that day and any seconds are dropped.
                // CheckIfEventExistsAsync derives them the same way so that it finds events made
                // here.
                var eventData = DependencyService.Get<ICalendarService>().AddEventToCalendar(appointment.Date.AddHours(appointment.StartTime.Hours).AddMinutes(appointment.StartTime.Minutes),
                    appointment.Date.AddHours(appointment.EndTime.Hours).AddMinutes(appointment.EndTime.Minutes),
                    String.Format(Wording.Business.calendarEventTitle, siteInfos.Name),
                    eventDescription,
                    siteInfos.Address.ToString());

                if (eventData.Sucess)
                {
                    // After a successful add, only iOS goes on to open the calendar.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await ShowEventInCalendarAsync(appointment);
                    }
                }
                else
                {
                    // Falls back to the generic error wording when the service returns no message.
                    await NotificationPopup.LaunchNewNotificationAsync(
                        string.IsNullOrEmpty(eventData.Message) ? Wording.Business.eventCalendarError : eventData.Message,
                        NotificationMode.Failure);
                }
            }
        }

        private async Task SuggestEventCreationAsync(Appointment appointment)
        {
            if (await AppViewModel.Instance.MessageAsync(String.Empty, Wording.Business.addAppointmentToCalendar, Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                await TryAddAppointmentToCalendar(appointment);
            }
        }

        private async Task ShowEventInCalendarAsync(Appointment appointment)
        {
            if (await SDK.Utils.Permissions.RequestPermission<Permissions.CalendarRead>())
            {
                DependencyService.Get<ICalendarService>().ShowCalendar(appointment.Date);
            }
        }
        
        /// <summary>
        /// Returns null when read permission is not granted, otherwise the service's answer.
        /// CreateOrOpenEvent treats null like false and offers creation, while OnAppResumed does
        /// nothing on null.
        /// </summary>
        private async Task<bool?> CheckIfEventExistsAsync(Appointment appointment)
        {
            var calendarAccess = await Permissions.CheckStatusAsync<Permissions.CalendarRead>();

            if (calendarAccess == PermissionStatus.Granted)
            {
                var siteInfos = await (await _reserve.GetRootAsync()).GetSiteInfosAsync();
                var eventExists = DependencyService.Get<ICalendarService>().CheckEventExist(
                    appointment.Date.AddHours(appointment.StartTime.Hours).AddMinutes(appointment.StartTime.Minutes),
                    appointment.Date.AddHours(appointment.EndTime.Hours).AddMinutes(appointment.EndTime.Minutes),
                    string.Format(Wording.Business.calendarEventTitle, siteInfos.Name),
                    await ComputeEventDescriptionAsync(),
                    siteInfos.Address.ToString());
                return eventExists;
            }

            return null;
        }

        public async Task CreateOrOpenEvent(Appointment appointment)
        {
            var canOpenEvent = await CheckIfEventExistsAsync(appointment);
            if (!canOpenEvent.GetValueOrDefault())
            {
                await SuggestEventCreationAsync(appointment);
            }
            else
            {
                await ShowEventInCalendarAsync(appointment);
            }
        }
        
        public void AddAppointment(Appointment newAppointment)
        {
            SegmentAnalyticsService.TrackAction(SDK.Utils.Tracking.TrackingAction.AddAppointment);
            AppointmentsCollection.Add(new ProposedAppointmentViewModel(newAppointment, this, _reserve));
            // A subcontractor's item is still added, but the selection, command and comment
            // notifications are skipped.
            if (!IsSubcontractor)
            {
                NotifySelectedChange();
                NotifyCommentaryChange();
            }
        }

        /// <summary>
        /// Refreshes the selected item, the create command's enabled state and every item's own
        /// notifications, since acceptance of one item can change the others.
        /// </summary>
        public void NotifySelectedChange()
        {
            OnPropertyChanged(nameof(AppointmentSelected));
            CreateNewAppointmentCommand.ChangeCanExecute();

            foreach (var rDV in AppointmentsCollection)
            {
                rDV.NotifyChange();
            }
        }

        public void NotifyCommentaryChange()
        {
            OnPropertyChanged(nameof(AllowCommentary));
        }

        public async Task Save()
        {
            // Nothing is persisted unless HasChanged was set.
            if (HasChanged)
            {
                if (_appointments == null)
                {
                    // Created on first save when loading found no stored appointments, with an id
                    // built from Prefix and the reserve Id.
                    _appointments = new Appointments(Appointments.Prefix + _reserve.Id, _chantier.Id, _reserve.Id);
                }

                var currentAppointments = AppointmentsCollection.Select(app => app.Appointment).ToList();
                var newAppointments = new List<Appointment>();
                var updatedAppointments = new List<Appointment>();
                foreach (var currApp in currentAppointments)
                {
                    // Items are matched by Id against the loaded list. The view models hold
                    // clones, so the loaded originals remain the baseline for Compare.
                    var initialApp = _appointments.ListAppointment.FirstOrDefault(initApp => initApp.Id == currApp.Id);
                    if (initialApp != null)
                    {
                        if (!initialApp.Compare(currApp))
                        {
                            updatedAppointments.Add(currApp);
                        }
                    }
                    else
                    {
                        newAppointments.Add(currApp);
                    }
                }

                // Removed means the item is in the loaded list but no current item has the same
                // Id.
                var removedAppointments = _appointments.ListAppointment.Where(initApp => !currentAppointments.Any(currApp => currApp.Id == initApp.Id)).ToList();

                // The list changes are applied first, then the comment is set, and Save is called
                // last.
                await _appointments.RemoveAppointments(removedAppointments);
                await _appointments.AddAppointments(newAppointments);
                await _appointments.UpdateAppointments(updatedAppointments);
                _appointments.Comment = Commentary;

                await _appointments.Save();
            }
        }

        public async override Task LoadVMAsync()
        {
            _appointments =
                await _reserve.GetReserveAppointmentsAsync();
            if (_appointments != null)
            {
                // Each item wraps a clone, so edits made through the view models leave
                // _appointments unchanged until Save compares against it.
                AppointmentsCollection.AddRange(_appointments.ListAppointment.Select(app => new ProposedAppointmentViewModel(app.Clone(), this, _reserve)).ToList());
                // Setting the backing field here leaves HasChanged false.
                _commentary = _appointments.Comment;
                OnPropertyChanged(nameof(Commentary));
                NotifyCommentaryChange();
                // Runs after the items are added so that AppointmentSelected and the command state
                // reflect the loaded acceptances.
                NotifySelectedChange();
            }
        }
    }
}
