/*
 * Shows a popup message, whose body can mix plain text and hyperlinks, with an optional toggle and
 * option action, and lets the caller await the user's answer as a MessageResult. The constructors
 * build the body and wire commands that each complete a shared TaskCompletionSource.
 * ShowAndWaitForMessageResultAsync pushes the popup, waits for the first command to complete that
 * source, then closes the popup and returns the answer.
 */
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Services.Messager
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePopup : SDK.Controls.CustomPopupPage
    {
        /// <summary>
        /// The command lambdas read this field when they run, so they complete whichever source
        /// ShowAndWaitForMessageResultAsync created most recently.
        /// </summary>
        TaskCompletionSource<MessageResult> _messageTcs;

        public MessageType MessageType { get; private set; }

        public Toggle Toggle { get; private set; }

        public Option Option { get; set; }

        public bool HasTitle => !string.IsNullOrWhiteSpace(Title);

        public bool HasText => mainText?.FormattedText != null && mainText.FormattedText.Spans.Any();

        public MutexAsyncCommand OptionCommand { get; set; }

        public Command ToggleCommand { get; set; }

        public Command ConfirmCommand { get; set; }

        public Command CancelCommand { get; set; }

        public Command CloseCommand { get; set; }

        public string Confirm { get; private set; } = Wording.Skeleton.yes;

        public string Cancel { get; private set; } = Wording.Skeleton.no;

        MessagePopup(MessageType type, string title, Option option = default, Toggle toggle = null)
        {
            _messageTcs = new TaskCompletionSource<MessageResult>();

            Title = title;
            Option = option;
            MessageType = type;
            Toggle = toggle;

            // Confirm gives true, cancel gives false and close gives the parameter's default
            // value; each also returns the current Toggle. TrySetResult keeps only the first
            // answer.
            CloseCommand = new Command(() => _messageTcs.TrySetResult(new MessageResult(default, Toggle)));
            ConfirmCommand = new Command(() => _messageTcs.TrySetResult(new MessageResult(true, Toggle)));
            CancelCommand = new Command(() => _messageTcs.TrySetResult(new MessageResult(false, Toggle)));
            // With no toggle, CanExecute is false, so a bound control stays disabled.
            ToggleCommand = new Command(() => Toggle?.SwitchToggle(), () => Toggle != null);
            OptionCommand = new MutexAsyncCommand(OptionAsync);

            InitializeComponent();
        }

        public MessagePopup(MessageType type, string title, string text, Option option = default, Toggle toggle = null) : this(type, title, option, toggle)
        {
            FillMainText(new MessageLabel(text));
        }

        public MessagePopup(MessageType type, string title, Option option = default, Toggle toggle = null, params MessageLabel[] labels) : this(type, title, option, toggle)
        {
            FillMainText(labels);
        }

        public MessagePopup(string title, params MessageLabel[] labels) : this(MessageType.Message, title, default, default, labels)
        {
        }

        async Task OptionAsync()
        {
            // Without an action, the option command does nothing and the popup stays open.
            if (Option.Action != null)
            {
                // The result is set before the action runs, so the waiting caller resumes and
                // closes the popup. A confirmation reports false, any other type reports no value,
                // and no toggle is returned.
                _messageTcs.SetResult(new MessageResult(MessageType == MessageType.Confirmation ? false : default(bool?), default(Toggle)));

                await Option.Action();
            }
        }

        async Task CloseAsync()
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);
        }

        void FillMainText(params MessageLabel[] labels)
        {
            var main = new FormattedString();
            // Spans keep the label order, and labels of any other type are skipped.
            foreach (var label in labels)
            {
                switch (label.Type)
                {
                    case MessageLabelType.Text:
                        main.Spans.Add(new Span { Text = label.Text });
                        break;
                    case MessageLabelType.Link:
                        main.Spans.Add(new SDK.Controls.HyperlinkSpan { Text = label.Text, Url = label.Link });
                        break;
                }
            }

            mainText.FormattedText = main;

            // HasText is computed from mainText, so it is announced by hand.
            OnPropertyChanged(nameof(HasText));
        }

        protected override bool Close() => false;

        /// <summary>
        /// Replaces the default yes/no captions and notifies bindings so the buttons update.
        /// </summary>
        public void ChangeConfirmationLabels(string confirm, string cancel)
        {
            Confirm = confirm;
            Cancel = cancel;
            OnPropertyChanged(nameof(Confirm));
            OnPropertyChanged(nameof(Cancel));
        }

        public async Task<MessageResult> ShowAndWaitForMessageResultAsync()
        {
            // A fresh source lets the same popup be shown again without reusing the previous
            // answer.
            _messageTcs = new TaskCompletionSource<MessageResult>();

            await DisplayPopupService.Instance.PushPopupAsync(this);

            MessageResult messageResult = await _messageTcs.Task;

            await CloseAsync();

            return messageResult;
        }
    }
}
