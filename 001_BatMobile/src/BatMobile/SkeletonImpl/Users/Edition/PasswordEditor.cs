/*
 * Shows a password popup and turns the user's choice into an awaitable string.
 * AskForNewPasswordAsync creates a new completion source and a popup bound to a view model that
 * calls back into this editor, then waits. Confirming completes it with the password and
 * cancelling completes it with null. The fields hold one pending request at a time.
 */
using System.Threading.Tasks;
using BatMobile.Services;

namespace BatMobile.SkeletonImpl.Users.Edition
{
    public class PasswordEditor
    {
        private PasswordEditPopup _currentPasswordEditionView;
        private TaskCompletionSource<string> _passwordEditionTcs;

        public PasswordEditor()
        {
        }

        protected async Task SetResultAsync(string result)
        {
            await DisplayPopupService.Instance.ClosePopupAsync(_currentPasswordEditionView);
            // The popup is closed before completion, so the caller resumes only after it is gone;
            // completing the same source twice throws InvalidOperationException.
            _passwordEditionTcs.SetResult(result);
        }

        public async Task<string> AskForNewPasswordAsync()
        {
            _passwordEditionTcs = new TaskCompletionSource<string>();
            _currentPasswordEditionView = new PasswordEditPopup { BindingContext = new PasswordEditionViewModel(this) };
            await DisplayPopupService.Instance.ShowPopupAsync(_currentPasswordEditionView);
            return await _passwordEditionTcs.Task;
        }

        public async Task ConfirmPasswordAsync(string password)
        {
            await SetResultAsync(password);
        }

        public async Task CancelAsync()
        {
            await SetResultAsync(null);
        }
    }
}
