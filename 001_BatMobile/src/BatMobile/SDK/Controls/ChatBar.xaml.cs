/*
 * Provides a comment input bar whose single ConfirmCommand sends Text either to
 * ConfirmCreationCommand or to ConfirmEditionCommand, depending on EditMode. Whenever Text or
 * either bound command changes, ConfirmCommand is told to re-query CanExecute, so the confirm
 * control's enabled state follows the active command. Toggling EditMode raises change
 * notifications for the computed Placeholder and ConfirmIcon. In edit mode, the editor takes focus
 * the first time Text goes from empty to non-empty.
 */
using System.Windows.Input;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatBar : ContentView
    {
        /// <summary>
        /// Queries only the command for the current mode; when that command is unset the
        /// null-conditional result is null, and the comparison with true makes it false.
        /// </summary>
        public bool CanConfirm => !EditMode ? ConfirmCreationCommand?.CanExecute(Text) == true : ConfirmEditionCommand?.CanExecute(Text) == true;

        public static readonly BindableProperty CancelCommandProperty = BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(ChatBar));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty ConfirmCreationCommandProperty = BindableProperty.Create(nameof(ConfirmCreationCommand), typeof(ICommand), typeof(ChatBar), propertyChanged: ConfirmCreationCommandChanged);

        public static readonly BindableProperty ConfirmEditionCommandProperty = BindableProperty.Create(nameof(ConfirmEditionCommand), typeof(ICommand), typeof(ChatBar),
                                                                                                        propertyChanged: ConfirmEditionCommandChanged);
        /// <summary>
        /// Starts as an empty string and is two-way, so typing in the editor flows back to the
        /// bound source, and a source setting it triggers the focus logic in TextChanged.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ChatBar), string.Empty, BindingMode.TwoWay, propertyChanged: TextChanged);

        public static readonly BindableProperty EditModeProperty = BindableProperty.Create(nameof(EditMode), typeof(bool), typeof(ChatBar), false, BindingMode.TwoWay, propertyChanged: ModeChanged);

        private const string _editIcon = "\uf00c";

        private const string _sendIcon = "\uf1d8";

        /// <summary>
        /// Computed rather than bindable, so ModeChanged must raise its change notification by
        /// hand.
        /// </summary>
        public string ConfirmIcon => EditMode ? _editIcon : _sendIcon;

        public string Placeholder => EditMode ? Wording.Skeleton.editCommentPlaceholder : Wording.Skeleton.newCommentPlaceholder;

        public ICommand CancelCommand
        {
            get => (ICommand)GetValue(CancelCommandProperty);
            set => SetValue(CancelCommandProperty, value);
        }

        /// <summary>
        /// Has no change notification, so it must be assigned before InitializeComponent for XAML
        /// bindings to pick up a non-null command.
        /// </summary>
        public ICommand ConfirmCommand { get; private set; }

        public ICommand ConfirmCreationCommand
        {
            get => (ICommand)GetValue(ConfirmCreationCommandProperty);
            set => SetValue(ConfirmCreationCommandProperty, value);
        }

        public ICommand ConfirmEditionCommand
        {
            get => (ICommand)GetValue(ConfirmEditionCommandProperty);
            set => SetValue(ConfirmEditionCommandProperty, value);
        }

        public bool EditMode
        {
            get => (bool)GetValue(EditModeProperty);
            set => SetValue(EditModeProperty, value);
        }

        public ChatBar()
        {
            // The CanExecute delegate reads CanConfirm lazily, so its answer only refreshes when
            // ChangeCanExecute is called from the property-changed handlers.
            ConfirmCommand = new Command(Confirm, () => CanConfirm);
            InitializeComponent();
        }

        /// <summary>
        /// Swapping the bound creation command can change CanConfirm, so the button state is
        /// refreshed here.
        /// </summary>
        private static void ConfirmCreationCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ChatBar chatBar)
            {
                if (chatBar.ConfirmCommand is Command command)
                    command.ChangeCanExecute();
            }
        }

        private static void ConfirmEditionCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ChatBar chatBar)
            {
                if (chatBar.ConfirmCommand is Command command)
                    command.ChangeCanExecute();
            }
        }

        private static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ChatBar chatBar)
            {
                // For example, Text going from "" to "hi" may let the bound command accept it, so
                // the enabled state is refreshed on every text change.
                if (chatBar.ConfirmCommand is Command command)
                    command.ChangeCanExecute();

                // When editing a comment, we want to focus on the chat box
                // If only the name changes, the editor will recreate and lose focus (that is a problem)
                // We check if the old value was empty or not, if it is, it means we want to set the focus once
                if (chatBar.EditMode && string.IsNullOrEmpty(oldValue as string) && !string.IsNullOrEmpty(newValue as string))
                {
                    chatBar.editor.Focus();
                }
            }
        }

        private static void ModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ChatBar chatBar)
            {
                // Both properties derive from EditMode without bindable backing, so bound views
                // learn of the new mode only through these explicit notifications.
                chatBar.OnPropertyChanged(nameof(Placeholder));
                chatBar.OnPropertyChanged(nameof(ConfirmIcon));
            }
        }

        /// <summary>
        /// Checks CanExecute again with the current Text at the moment of the call, then passes
        /// Text to whichever command the current mode selects.
        /// </summary>
        private void Confirm()
        {
            if (EditMode)
            {
                if (ConfirmEditionCommand.CanExecute(Text))
                    ConfirmEditionCommand.Execute(Text);
            }
            else if (ConfirmCreationCommand.CanExecute(Text))
            {
                ConfirmCreationCommand.Execute(Text);
            }
        }
    }
}
