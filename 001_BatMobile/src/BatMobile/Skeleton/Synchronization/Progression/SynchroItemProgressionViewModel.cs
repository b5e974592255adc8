/*
 * Holds the display state of one synchronization item: a title, a type fixed at construction, and
 * a progression state that selects a state glyph. Setting ProgressionState raises change
 * notifications for itself and for StateIcon, then fires ProgressionChanged, so an owner can
 * follow progress without listening to PropertyChanged.
 */
namespace BatMobile.Skeleton.Synchronization.Progression
{
    using System;

    using SolbeRia.XForms.SDK.Utils;

    public class SynchroItemProgressionViewModel : ObservableObject
    {
        /// <summary>
        /// Starts as WaitingToStart, for which StateIcon returns an empty string, so no state glyph
        /// shows until the state is first set.
        /// </summary>
        private SynchroItemProgressionState _progressionState = SynchroItemProgressionState.WaitingToStart;

        private string _title;

        public event EventHandler ProgressionChanged;

        public SynchroItemProgressionViewModel(string title, SynchroItemType type)
        {
            this._title = title;
            this.Type = type;
        }

        public virtual string Title
        {
            get
            {
                return this._title;
            }

            set
            {
                this._title = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Computed from Type as a one-character glyph string; any type other than Site or Users
        /// gets the default glyph. No notification is raised for it when Type changes.
        /// </summary>
        public virtual string Icon
        {
            get
            {
                switch (this.Type)
                {
                    case SynchroItemType.Site:
                        return '\uF807'.ToString();
                    case SynchroItemType.Users:
                        return '\uF007'.ToString();
                    default:
                        return '\uF02D'.ToString();
                }
            }
        }

        /// <summary>
        /// Has no backing field and is recomputed from ProgressionState on each read, which is why
        /// the ProgressionState setter raises a change for "StateIcon" by name.
        /// </summary>
        public string StateIcon
        {
            get
            {
                switch (this.ProgressionState)
                {
                    case SynchroItemProgressionState.WaitingToStart:
                        return string.Empty;
                    case SynchroItemProgressionState.InProgress:
                        return '\uF021'.ToString();
                    case SynchroItemProgressionState.Completed:
                        return '\uF058'.ToString();
                    case SynchroItemProgressionState.InError:
                        return '\uF057'.ToString();
                    default:
                        return string.Empty;
                }
            }
        }

        public SynchroItemProgressionState ProgressionState
        {
            get
            {
                return this._progressionState;
            }

            set
            {
                // There is no equality check, so assigning the same state again still raises both
                // notifications and the event.
                this._progressionState = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged("StateIcon");
                // Handlers receive only the sender, because the event arguments are null; the
                // null-conditional call skips the event when no handler is attached.
                this.ProgressionChanged?.Invoke(this, null);
            }
        }

        public SynchroItemType Type { get; protected set; }
    }
}
