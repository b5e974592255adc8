/*
 * Backs a selectable tile in the pre-synchronization list. It keeps a synchronization state that
 * is fixed at construction and derives several values from it: an icon glyph, a localized label,
 * whether the item may be synchronized, and whether it shows as checked. Each item starts out
 * matching the search and holds an ancestor-state view model with no state yet.
 * PreSynchroSiteViewModel.InitializeAsync fills that state in later.
 */
using BatMobile.SDK.Controls.Tile;
using BatMobile.Site.Flags;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Synchronization.PreSynchronization
{
    public abstract class PreSynchroItemViewModelBase : TileViewModel
    {
        /// <summary>
        /// This is the raw flag as last set. The IsChecked getter combines it with
        /// IsSynchronizationEnabled, so it can differ from what bindings read.
        /// </summary>
        private bool _isChecked;
        private bool _isMatchingSearch;
        public SynchronizationState PreSynchroState { get; }
        public override string Description => string.Empty;
        public override string Photo => string.Empty;
        public Command SwitchCheckedCommand { get; set; }
        /// <summary>
        /// This flag gates both IsChecked and SynchronizationStateVisible. PreSynchroState never
        /// changes, so its value stays the same for the item's lifetime.
        /// </summary>
        public bool IsSynchronizationEnabled => PreSynchroState.IsSynchronizationEnabled();
        public bool IsNotSynchronized => PreSynchroState == SynchronizationState.NotSynchronized;

        /// <summary>
        /// Returns a glyph only for Archived and Trashed. NotSynchronized and every other state
        /// return an empty string.
        /// </summary>
        public string SynchronizationStateIcon
        {
            get
            {
                switch (PreSynchroState)
                {
                    case SynchronizationState.NotSynchronized:
                        return string.Empty;
                    case SynchronizationState.Archived:
                        return "\uF187";
                    case SynchronizationState.Trashed:
                        return "\uF1F8";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Maps the state to localized wording. It is virtual, so subclasses may replace the label,
        /// and states without a mapping give an empty string.
        /// </summary>
        public virtual string SynchroStateString
        {
            get
            {
                switch (PreSynchroState)
                {
                    case SynchronizationState.NotSynchronized:
                        return Wording.Skeleton._new;
                    case SynchronizationState.Trashed:
                        return Wording.Skeleton.recyclebin;
                    case SynchronizationState.Archived:
                        return Wording.Skeleton.archived;
                    default:
                        return string.Empty;
                }
            }
        }

        public bool IsChecked
        {
            // If _isChecked is true but the state disables synchronization, this reads false, so
            // such items can never appear selected.
            get { return _isChecked && IsSynchronizationEnabled; }
            set
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public bool IsMatchingSearch
        {
            get { return _isMatchingSearch; }
            set
            {
                _isMatchingSearch = value;
                OnPropertyChanged(nameof(IsMatchingSearch));
            }
        }

        /// <summary>
        /// The null-conditional operator covers a SynchronizationStateVM that has been set to null.
        /// An ancestor state that has not been loaded yet also keeps the indicator hidden.
        /// </summary>
        public virtual bool SynchronizationStateVisible => IsSynchronizationEnabled && SynchronizationStateVM?.SynchronizationState != null;

        public AncestorSynchronizationStateViewModel SynchronizationStateVM { get; set; }

        protected PreSynchroItemViewModelBase(SynchronizationState siteState)
        {
            PreSynchroState = siteState;
            // Items count as matching until a search assigns otherwise.
            IsMatchingSearch = true;
            // Created here so that SynchronizationStateVisible and InitializeAsync find a non-null
            // instance to read and write.
            SynchronizationStateVM = new AncestorSynchronizationStateViewModel();
        }
    }
}
