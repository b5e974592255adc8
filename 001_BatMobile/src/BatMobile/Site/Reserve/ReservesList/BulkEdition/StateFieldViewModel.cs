/*
 * State selector for bulk edition: five radio options whose enablement is fixed at construction
 * from the permission flags, a command that records the picked state, and an update that writes
 * that state to each reserve and appends a history entry.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.StateRadioButtons;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.History;
using BatMobile.Site.Reserve.Item;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using System;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.ReservesList.BulkEdition
{
    public class StateFieldViewModel : FieldViewModelBase
    {
        private int _selectedState;

		public override string Id => "stateField";

		public override string Label => Wording.Business.stateTitle;

		public List<StateRadioButtonViewModel> StateValues { get; protected set; }

        public int SelectedState
        {
            get => _selectedState;
            set
            {
                _selectedState = value;
                OnPropertyChanged(nameof(SelectedState));
            }
        }

		public Command<int> SetStateCommand { get; protected set; }

        public StateFieldViewModel(bool canCorrect, bool canValidate, bool canAbort, bool canPend, bool isST) : base(null)
        {
            // Each predicate captures the constructor flags, so enablement never changes after
            // creation; Raised is always enabled, and Corrected is enabled for subcontractors
            // whatever canCorrect is.
            StateValues = new List<StateRadioButtonViewModel>
                    {
                        new StateRadioButtonViewModel(ReserveState.Pending, state => canPend),
                        new StateRadioButtonViewModel(ReserveState.Raised, state => true),
                        new StateRadioButtonViewModel(ReserveState.Corrected, state => isST || canCorrect),
                        new StateRadioButtonViewModel(ReserveState.Validated, state => canValidate),
                        new StateRadioButtonViewModel(ReserveState.Aborted, state => canAbort)
                    };

            SetStateCommand = new Command<int>(SetState);

            // Starting selection, written to every reserve when the user leaves it unchanged.
            SelectedState = 1;
        }

        private void SetState(int newState)
        {
            SelectedState = newState;
        }

        public override Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
			reserve.State = SelectedState;
			// The history entry records the current user, the UTC time and reserve.Model.State;
			// the previous reserve id is attached only when the new state is -1.
			reserve.Model.StateHistory.Add(new StateHistoryElement(Session.CurrentUser.UserKey, DateTime.UtcNow, reserve.Model.State, reserve.State == -1 ? reserve.Model.PreviousReserveId : null));
			return Task.FromResult(true);
        }
    }
}
