using BatMobile.Site.Audit.Elements.ViewModel;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.ViewModel
{
    /// <summary>
    /// Adds selection and edition flags to an element item, plus a command that flips IsSelected.
    /// Both setters raise a change notification even when the value does not change.
    /// </summary>
    public class AuditElementPlanItemViewModel : AuditElementItemViewModel
    {
        private Command toggleIsSelectedCommand;

        private bool _isSelected;

        private bool _isInEdition;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        public bool IsInEdition
        {
            get
            {
                return _isInEdition;
            }
            set
            {
                _isInEdition = value;
                OnPropertyChanged();
            }
        }

        public Command ToggleIsSelectedCommand
        {
            get
            {
                return toggleIsSelectedCommand;
            }
            set
            {
                toggleIsSelectedCommand = value;
            }
        }

        public AuditElementPlanItemViewModel(AuditElementBase element) : base(element)
        {
            // The toggle goes through the IsSelected property, so every flip raises a change
            // notification.
            ToggleIsSelectedCommand = new Command(
                () => IsSelected = !IsSelected);
        }
    }
}
