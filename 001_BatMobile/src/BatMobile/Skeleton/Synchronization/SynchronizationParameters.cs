/*
 * Holds whether plans should be synchronized, defaulting that flag from the current session user's
 * IsSubcontractor result. A bindable view model wraps it. The view model's property and toggle
 * command both write through to the same SynchronizationParameters instance and raise a change
 * notification, so bound views refresh.
 */
using BatMobile.Skeleton.Users;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Synchronization
{
    public class SynchronizationParameters
    {
        public bool NeedPlansToBeSynchronized { get; set; }

        public SynchronizationParameters()
        {
            NeedPlansToBeSynchronized = ApplicationServices.Session.CurrentUser.IsSubcontractor();
        }
    }

    public class SynchronizationParametersViewModel : ObservableObject
    {
        public SynchronizationParameters Parameters { get; set; }

        public bool NeedPlansToBeSynchronized
        {
            get => Parameters.NeedPlansToBeSynchronized;
            set 
            {
                Parameters.NeedPlansToBeSynchronized = value;
                OnPropertyChanged(nameof(NeedPlansToBeSynchronized));
            }
        }

        public Command TogglePlanSynchronizationCommand { get; set; }
            

        public SynchronizationParametersViewModel()
        {
            Parameters = new SynchronizationParameters();
            // The toggle goes through the property setter rather than the field, so it also raises
            // the notification.
            TogglePlanSynchronizationCommand = new Command(() => NeedPlansToBeSynchronized = !NeedPlansToBeSynchronized);
        }
    }
}
