/*
 * Wraps one appointment state for binding, exposing its label as StateLabel and as the ToString
 * result. Setting AppointmentState raises change events for both the state and the derived label,
 * while the constructor writes the field directly and raises none.
 */
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.Models;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    public class AppointmentStateViewModel : ObservableObject
    {
        private AppointmentStateEnum _appointmentState;
        public AppointmentStateEnum AppointmentState
        {
            get => _appointmentState;
            set
            {
                _appointmentState = value;
                OnPropertyChanged(nameof(AppointmentState));
                // StateLabel is computed from the state, so it has to be announced here or bound
                // views keep the old label.
                OnPropertyChanged(nameof(StateLabel));
            }
        }

        public string StateLabel => AppointmentState.GetLabel();
        
        public AppointmentStateViewModel(AppointmentStateEnum appointmentState)
        {
            _appointmentState = appointmentState;
        }

        public override string ToString()
        {
            return StateLabel;
        }
    }
}
