using System;
using System.Windows.Input;

namespace SolbeRia.Annotations.Tools
{
    /// <summary>
    /// A button of the annotation screen: its name, its Font Awesome icon (or a letter, with
    /// <see cref="IsTextIcon"/>) and its command.
    /// </summary>
    public class AnnotationActionViewModel : NotificationObject
    {
        private readonly string _icon;

        public AnnotationActionViewModel(string name, string icon, ICommand command, bool isTextIcon)
        {
            Name = name;
            _icon = icon;
            Command = command;
            IsTextIcon = isTextIcon;
        }

        public string Name { get; }

        public virtual string Icon => _icon;

        public ICommand Command { get; }

        public bool IsTextIcon { get; }
    }

    /// <summary>
    /// A tool button; the command gets the tool (<see cref="Value"/>) as parameter.
    /// </summary>
    public class AnnotationToolViewModel : AnnotationActionViewModel
    {
        private bool _isSelected;

        public AnnotationToolViewModel(AnnotationToolType value, ICommand command, string name = null)
            : base(name ?? value.ToString(), value.GetIcon(), command, false)
        {
            Value = value;
        }

        public AnnotationToolType Value { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }

    /// <summary>
    /// A button shown on or off, as its state function says.
    /// </summary>
    public class AnnotationActivableActionViewModel : AnnotationActionViewModel
    {
        private readonly Func<bool> _isActivated;

        public AnnotationActivableActionViewModel(string name, string icon, ICommand command, Func<bool> isActivated, bool isTextIcon)
            : base(name, icon, command, isTextIcon)
        {
            _isActivated = isActivated;
        }

        public bool IsActivated => _isActivated();

        public void UpdateActivated() => OnPropertyChanged(nameof(IsActivated));
    }

    /// <summary>
    /// A button cycling through states, whose icon shows the current one.
    /// </summary>
    public class AnnotationMultipleActionsViewModel : AnnotationActionViewModel
    {
        private readonly Func<string> _getIcon;

        public AnnotationMultipleActionsViewModel(string name, ICommand command, Func<string> getIcon)
            : base(name, null, command, false)
        {
            _getIcon = getIcon;
        }

        public override string Icon => _getIcon();

        public void UpdateIcon() => OnPropertyChanged(nameof(Icon));
    }
}
