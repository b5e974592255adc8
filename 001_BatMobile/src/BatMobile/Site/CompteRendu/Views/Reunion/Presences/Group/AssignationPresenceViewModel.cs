/*
 * View model for one assignation row in a meeting's attendance list. It wraps an
 * AssignationMetadata and writes every edit straight into it. Each setter for a stored field skips
 * unchanged values, raises its own change notification, then raises PresenceChanged so a listener
 * can react to any edit. The constructor builds the attendance choices and commands from the
 * minute view model. LoadVMAsync must run afterwards to restore the saved attendance choice and
 * fetch the contact and entreprise, after which the properties and commands that depend on them
 * are re-evaluated.
 */
using BatMobile.Referentiel.Contact;
using BatMobile.Services;
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Save;
using MoreLinq;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group
{
    public class AssignationPresenceViewModel : ObservableObject
    {
        private bool _isLast;
        private bool _canProfileEdit;
        private Referentiel.Contact.Contact _contact;
        private EntrepriseModel _entreprise;
        private SiteMinuteInfos _minuteInfos;
        private bool _allowPenalty;

        /// <summary>
        /// Raised with null event args after a change to any field held on Assignation. IsLast,
        /// AllowPenalty and CanProfileEdit do not raise it, since they are not stored there.
        /// </summary>
        public event EventHandler PresenceChanged;

        public AssignationMetadata Assignation { get; private set; }

        public ObservableCollection<MinuteAttendanceViewModel> AttendancesChoices { get; private set; }
        /// <summary>
        /// Stays empty until LoadVMAsync has fetched the contact.
        /// </summary>
        public string Name => HasContact ? _contact.Prenom + " " + _contact.Nom : string.Empty;

        public bool IsSummoned
        {
            get => Assignation.IsSummoned;
            set
            {
                if (value == Assignation.IsSummoned)
                    return;
                Assignation.IsSummoned = value;
                OnPropertyChanged(nameof(IsSummoned));
                NotifyPresenceChanged();
            }
        }

        public bool IsSummonedToNext
        {
            get => Assignation.IsSummonedToNext;
            set
            {
                if (value == Assignation.IsSummonedToNext)
                    return;
                Assignation.IsSummonedToNext = value;
                OnPropertyChanged(nameof(IsSummonedToNext));
                NotifyPresenceChanged();
            }
        }

        /// <summary>
        /// The getter falls back to the minute's next time while no custom time is flagged. The
        /// setter ignores a value equal to the stored custom time, and also ignores the next time
        /// while no custom time is flagged. This keeps the default shown by a picker from being
        /// recorded as a custom value. For example, with a next time of 08:00 and no custom time,
        /// setting 08:00 returns early, while setting 09:00 stores it and flags it as custom.
        /// Flagging it raises PresenceChanged a second time for the same edit.
        /// </summary>
        public TimeSpan CustomSummonedTime
        {
            get => HasCustomSummonedTime ? Assignation.CustomSummonedTime : _minuteInfos.NextTime;
            set
            {
                if (value == Assignation.CustomSummonedTime || (value == _minuteInfos.NextTime && !HasCustomSummonedTime))
                    return;
                Assignation.CustomSummonedTime = value;
                HasCustomSummonedTime = true;
                OnPropertyChanged(nameof(CustomSummonedTime));
                NotifyPresenceChanged();
            }
        }

        public bool HasCustomSummonedTime
        {
            get => Assignation.HasCustomSummonedTime;
            set
            {
                if (value == Assignation.HasCustomSummonedTime)
                    return;
                Assignation.HasCustomSummonedTime = value;
                OnPropertyChanged(nameof(HasCustomSummonedTime));
                NotifyPresenceChanged();
            }
        }

        public bool Diffusion
        {
            // Uses Assignation.Diffusion so for if the entrepriseId is null, the arrow click still works
            get => IsDiffusionEnabled && Assignation.Diffusion;
            set
            {
                if (value == Assignation.Diffusion)
                    return;

                Assignation.Diffusion = value;
                OnPropertyChanged(nameof(Diffusion));
                NotifyPresenceChanged();
            }
        }

        public double Headcount
        {
            get => Assignation.Headcount;
            set
            {
                if (value == Assignation.Headcount)
                    return;

                Assignation.Headcount = value;
                OnPropertyChanged(nameof(Headcount));
                NotifyPresenceChanged();
            }
        }

        public string Penalty
        {
            get => Assignation.Penalty;
            set
            {
                if (value == Assignation.Penalty)
                    return;

                Assignation.Penalty = value;
                OnPropertyChanged(nameof(Penalty));
                NotifyPresenceChanged();
            }
        }

        public MinuteAttendance Presence
        {
            get => Assignation.Presence;
            set
            {
                if (value == Assignation.Presence)
                    return;

                Assignation.Presence = value;
                OnPropertyChanged(nameof(Presence));
                NotifyPresenceChanged();
            }
        }

        /// <summary>
        /// Plain UI flag. Unlike the Assignation-backed properties, it notifies even when the value
        /// is unchanged and never raises PresenceChanged.
        /// </summary>
        public bool IsLast
        {
            get => _isLast;
            set
            {
                _isLast = value;
                OnPropertyChanged(nameof(IsLast));
            }
        }
        public bool AllowPenalty
        {
            get => _allowPenalty;
            set
            {
                _allowPenalty = value;
                OnPropertyChanged(nameof(AllowPenalty));
            }
        }

        public bool HasContact => _contact != null;
        public bool CanEditContactSpecificInfos { get; }

        /// <summary>
        /// Diffusion needs edit rights and an address to send to. When a contact exists, only its
        /// email counts, so a contact without an email disables diffusion even if the entreprise
        /// has one. The entreprise email is used only when no contact is loaded.
        /// </summary>
        public bool IsDiffusionEnabled => CanProfileEdit && ((_contact != null && !string.IsNullOrWhiteSpace(_contact.Email)) ||
                                         // No contact, let's use the entreprise email instead
                                         (_contact == null && _entreprise != null && !string.IsNullOrEmpty(_entreprise.Email)));

        /// <summary>
        /// Depends on the contact loaded in LoadVMAsync, which is why that method re-notifies it.
        /// </summary>
        public bool ShowPenalty => HasContact && AllowPenalty;

        /// <summary>
        /// True only when the minute's next date is given in Date mode.
        /// </summary>
        public bool HasNextDate => _minuteInfos.NextDateMode == DateModes.Date;

        public Command<MinuteAttendanceViewModel> SelectAttendanceCommand { get; private set; }
        public Command SwitchIsSummonedCommand { get; private set; }

        public Command SwitchIsSummonedToNextCommand { get; private set; }

        public Command SwitchDiffusionCommand { get; private set; }

        public MutexAsyncCommand CallContactCommand { get; private set; }

        public MutexAsyncCommand EmailContactCommand { get; private set; }

        /// <summary>
        /// The setter always notifies and re-queries the four editing commands, because their
        /// CanExecute predicates read this flag. IsDiffusionEnabled and Diffusion are notified too,
        /// since both derive from it.
        /// </summary>
        public bool CanProfileEdit
        {
            get => _canProfileEdit;
            set
            {
                _canProfileEdit = value;
                OnPropertyChanged(nameof(CanProfileEdit));
                OnPropertyChanged(nameof(IsDiffusionEnabled));
                OnPropertyChanged(nameof(Diffusion));
                SelectAttendanceCommand.ChangeCanExecute();
                SwitchIsSummonedCommand.ChangeCanExecute();
                SwitchIsSummonedToNextCommand.ChangeCanExecute();
                SwitchDiffusionCommand.ChangeCanExecute();
            }
        }

        public AssignationPresenceViewModel(AssignationMetadata assignation, bool isLast, SiteMinuteViewModel minuteVM, bool allowPenalty, bool canEditContactSpecificInfos = true)
        {
            Assignation = assignation;

            // Exactly one choice per attendance state. MinuteAttendance.None has no choice; it is
            // what remains when every choice is deselected.
            AttendancesChoices = new ObservableCollection<MinuteAttendanceViewModel>
            {
                new MinuteAttendanceViewModel(MinuteAttendance.Present),
                new MinuteAttendanceViewModel(MinuteAttendance.Excused),
                new MinuteAttendanceViewModel(MinuteAttendance.Absent)
            };
            IsLast = isLast;
            AllowPenalty = allowPenalty;
            SelectAttendanceCommand = new Command<MinuteAttendanceViewModel>(item => SelectAttendance(item),
                                                                             attendanceVM => CanProfileEdit);
            SwitchIsSummonedCommand = new Command(() => IsSummoned = !IsSummoned, () => CanProfileEdit);
            SwitchIsSummonedToNextCommand = new Command(() => IsSummonedToNext = !IsSummonedToNext, () => CanProfileEdit);
            // Toggles the getter's value. The command only runs while diffusion is enabled, and in
            // that state the getter equals the stored value.
            SwitchDiffusionCommand = new Command(() => Diffusion = !Diffusion, () => IsDiffusionEnabled);

            _minuteInfos = minuteVM.MinuteInfos;
            // Must come after the commands are created, because the CanProfileEdit setter calls
            // ChangeCanExecute on each of them.
            CanProfileEdit = minuteVM.CanProfileEdit;
            CanEditContactSpecificInfos = canEditContactSpecificInfos;
            // Until LoadVMAsync loads a contact, _contact is null, so neither contact command can
            // execute.
            CallContactCommand = new MutexAsyncCommand<VisualElement>(CallContactAsync, ve => _contact?.HasAvailablePhoneNumber() ?? false);
            EmailContactCommand = new MutexAsyncCommand(() => ContactService.SendMail(_contact?.Email), () => !string.IsNullOrEmpty(_contact?.Email));
        }

        /// <summary>
        /// The phone check is repeated because the method can be reached without going through
        /// CanExecute. With both a landline and a mobile, a selector popup opens at the tapped
        /// element's coordinates, or at the origin when no ILocationSpotter is registered. With
        /// only one number, that number is dialled, preferring the mobile.
        /// </summary>
        private async Task CallContactAsync(VisualElement visualElement)
        {
            if (_contact != null && _contact.HasAvailablePhoneNumber())
            {
                if (!string.IsNullOrWhiteSpace(_contact.Telephone) && !string.IsNullOrWhiteSpace(_contact.Mobile))
                {
                    await DisplayPopupService.Instance.ShowPopupAsync(new PhoneNumberSelector(new ContactViewModel(_contact), DependencyService.Get<ILocationSpotter>()?.GetCoordinates(visualElement) ?? new Xamarin.Forms.Point()));
                }
                else
                {
                    await ContactService.PhoneCall(!string.IsNullOrWhiteSpace(_contact.Mobile) ? _contact.Mobile : _contact.Telephone);
                }
            }
        }

        private void NotifyPresenceChanged()
        {
            PresenceChanged?.Invoke(this, null);
        }

        private void SelectAttendance(MinuteAttendanceViewModel attendance)
        {
            // Works as a toggle. Tapping the selected choice clears every choice, and tapping
            // another choice leaves only that one selected. For example, with Present selected,
            // tapping Present gives None, and tapping Absent gives Absent.
            AttendancesChoices.ForEach(p => p.IsSelected = (p == attendance) && !p.IsSelected);

            var selected = AttendancesChoices.FirstOrDefault(att => att.IsSelected);

            if (selected != null)
            {
                Presence = selected.Attendance;
            }
            else
            {
                Presence = MinuteAttendance.None;
            }
        }

        public async Task LoadVMAsync()
        {
            // Every choice starts unselected, so the toggle selects the stored state. The Presence
            // setter then sees an unchanged value and returns, so restoring raises no
            // PresenceChanged. First requires the stored presence to be one of the three choices.
            if (Assignation.Presence != MinuteAttendance.None)
            {
                SelectAttendance(AttendancesChoices.First(choice => choice.Attendance == Assignation.Presence));
            }

            // With no ContactId, _contact stays null and the entreprise email becomes the only
            // source for diffusion.
            if (Assignation.ContactId != null)
            {
                _contact = await ContactAccessor.GetContactAsync(Assignation.ContactId);
            }

            if (Assignation.EntrepriseId != null)
            {
                _entreprise = await LazySerialization.GetAsync<EntrepriseModel>(Assignation.EntrepriseId);
            }

            // These members are computed from _contact and _entreprise and have no setters. The
            // bindings and command states therefore have to be refreshed by hand once loading
            // completes.
            OnPropertyChanged(nameof(HasContact));
            OnPropertyChanged(nameof(ShowPenalty));
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(IsDiffusionEnabled));
            OnPropertyChanged(nameof(Diffusion));
            CallContactCommand?.ChangeCanExecute();
            EmailContactCommand?.ChangeCanExecute();
            SwitchDiffusionCommand?.ChangeCanExecute();
        }
    }
}
