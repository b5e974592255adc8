using System.Threading.Tasks;

namespace BatMobile.Services.Messager
{
    /// <summary>
    /// Shows the app's messages and confirmations in a <see cref="MessagePopup"/>.
    /// </summary>
    public static class MessagerServices
    {
        /// <summary>
        /// Shows a message and returns without waiting for it to be closed.
        /// </summary>
        public static Task ShowMessageAsync(string title, params MessageLabel[] labels)
        {
            _ = new MessagePopup(title, labels).ShowAndWaitForMessageResultAsync();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows a message and waits until it is closed.
        /// </summary>
        public static async Task ShowAndWaitForMessageAsync(string title, params MessageLabel[] labels)
        {
            await new MessagePopup(title, labels).ShowAndWaitForMessageResultAsync();
        }

        /// <summary>
        /// Shows a message with a check box and returns the toggle once closed.
        /// </summary>
        public static Task<MessageResult> ShowToggleMessageAsync(string title, Toggle toggle, params MessageLabel[] labels)
        {
            return new MessagePopup(MessageType.Message, title, default, toggle, labels).ShowAndWaitForMessageResultAsync();
        }

        /// <summary>
        /// Asks a yes/no question; confirm and cancel replace the buttons' labels when given.
        /// </summary>
        public static Task<MessageResult> ConfirmAsync(string title, string message, string confirm = null, string cancel = null)
        {
            var popup = new MessagePopup(MessageType.Confirmation, title, message);
            if (confirm != null || cancel != null)
            {
                popup.ChangeConfirmationLabels(confirm ?? popup.Confirm, cancel ?? popup.Cancel);
            }

            return popup.ShowAndWaitForMessageResultAsync();
        }

        /// <summary>
        /// Asks a yes/no question with an extra choice that runs its action.
        /// </summary>
        public static Task<MessageResult> ConfirmAsync(string title, Option actionConfirm = default, params MessageLabel[] params1)
        {
            return new MessagePopup(MessageType.Confirmation, title, actionConfirm, null, params1).ShowAndWaitForMessageResultAsync();
        }
    }
}
