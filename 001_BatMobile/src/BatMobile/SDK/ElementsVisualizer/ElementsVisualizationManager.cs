/*
 * Abstract view-model for showing elements either as a grid or as a tree, with a breadcrumb of
 * levels alongside. The constructor wires each command to an abstract method, so a subclass
 * supplies what each command does and when it is enabled. IsBreadcrumbVisible and CanSwitchDisplay
 * are evaluated on each read by calling the subclass checks. The mode starts as Grid, and changing
 * it notifies both Mode and the derived IsInTreeMode.
 */
using System.Threading.Tasks;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.Breadcrumb;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.ElementsVisualizer
{
    public abstract class ElementsVisualizationManager : SolbeRia.XForms.SDK.Utils.ObservableObject
    {
        public bool IsInTreeMode => Mode == VisualizationMode.Tree;

        public ObservableCollectionExtended<BreadcrumbLevel> Levels { get; private set; }

        public bool IsBreadcrumbVisible => ShouldBreadcrumbBeVisible();

        public bool CanSwitchDisplay => CanSwitchDisplayMode();

        private VisualizationMode _mode = VisualizationMode.Grid;
        public virtual VisualizationMode Mode
        {
            get => _mode;
            set
            {
                // There is no equality check, so every assignment raises both notifications, even
                // when the value is unchanged.
                _mode = value;
                OnPropertyChanged(nameof(Mode));
                OnPropertyChanged(nameof(IsInTreeMode));
            }
        }

        public MutexAsyncCommand SwitchDisplayModeCommand { get; set; }

        public MutexAsyncCommand JumpToRootCommand { get; set; }

        public MutexAsyncCommand<BreadcrumbLevel> JumpBackToElementCommand { get; set; }

        public ElementsVisualizationManager()
        {
            Levels = new ObservableCollectionExtended<BreadcrumbLevel>();
            // Method groups are passed here rather than called, so the commands reach the subclass
            // overrides; JumpBackToElementCommand is given no can-execute delegate.
            SwitchDisplayModeCommand = new MutexAsyncCommand(SwitchDisplayModeAsync, CanSwitchDisplayMode);
            JumpToRootCommand = new MutexAsyncCommand(JumpToRootAsync, CanJumpToRoot);
            JumpBackToElementCommand = new MutexAsyncCommand<BreadcrumbLevel>(JumpBackToElementAsync);
        }

        public abstract Task SwitchDisplayModeAsync();

        public abstract Task JumpToRootAsync();

        public abstract bool CanJumpToRoot();


        public abstract Task JumpBackToElementAsync(BreadcrumbLevel level);

        public abstract bool ShouldBreadcrumbBeVisible();

        public abstract bool CanSwitchDisplayMode();
    }
}
