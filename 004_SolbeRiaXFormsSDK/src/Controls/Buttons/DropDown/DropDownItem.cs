/*
 * An entry for the dropdown menu that holds a label, a command with its parameter, an optional
 * icon and a selected flag. Every settable property raises a change notification through
 * ObservableObject when assigned, so bound menu views follow later edits.
 */
using System.Windows.Input;

namespace SolbeRia.XForms.SDK.Controls.Buttons.DropDown
{
    public class DropDownItem : Utils.ObservableObject
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        private ICommand _command;
        public ICommand Command
        {
            get { return _command; }
            set
            {
                _command = value;
                OnPropertyChanged(nameof(Command));
            }
        }

        private object _commandParameter;
        public object CommandParameter
        {
            get { return _commandParameter; }
            set
            {
                _commandParameter = value;
                OnPropertyChanged(nameof(CommandParameter));
            }
        }



        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }



        private string _icon;

        public string Icon
        {
            get { return _icon; }
            set { _icon = value;
                OnPropertyChanged(nameof(Icon)); }
        }

        /// <summary>
        /// True only when Icon holds some non-whitespace text; for example null, "" and "  " all
        /// give false.
        /// </summary>
        public bool IconNeeded
        {
            get { return !string.IsNullOrWhiteSpace(Icon); }
            
        }


        /// <summary>
        /// Constructeur d'un item du menu.
        /// </summary>
        public DropDownItem(string name, ICommand command, object commandParameter = null)
        {
            // Assigned through the properties rather than the fields, so each one raises its
            // notification even during construction.
            Name = name;
            Command = command;
            CommandParameter = commandParameter;
            
            
        }


        /// <summary>
        /// Returns the label, so a view that falls back to ToString shows Name. When Name is null,
        /// this returns null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
