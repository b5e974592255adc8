/*
 * Wraps a nullable synchronization state for data binding, deriving a color and an icon that fall
 * back to a fixed color and empty text when unset; hidden in demo sessions.
 */
using BatMobile.Skeleton;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Flags
{
    public class AncestorSynchronizationStateViewModel : ObservableObject
    {
        private AncestorSynchronizationState? _synchronizationState;

        public AncestorSynchronizationState? SynchronizationState
        {
            get => _synchronizationState;
            set
            {
                _synchronizationState = value;
                OnPropertyChanged("SynchronizationState");
                // The derived properties have no setters, so this setter must notify for them too,
                // or bound views keep a stale color and icon.
                OnPropertyChanged("SynchronizationStateColor");
                OnPropertyChanged("SynchronizationStateMainIcon");
            }
        }

        public Color SynchronizationStateColor => SynchronizationState.HasValue ? SynchronizationState.Value.GetStateColor() : Color.FromHex("#a6a6a6");
        public string SynchronizationStateMainIcon => SynchronizationState.HasValue ? SynchronizationState.Value.GetMainIcon() : string.Empty;
        public bool IsVisible => !Session.IsDemoSession;
    }
}
