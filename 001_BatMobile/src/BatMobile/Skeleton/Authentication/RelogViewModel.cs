/*
 * Re-authentication popup view model. ConnectAsync pushes a RelogPopup bound to this instance and
 * awaits a TaskCompletionSource that ConnectionTryAsync completes. Each attempt authenticates the
 * session's current user with the entered password in the session space, stores the returned
 * access and refresh tokens, and then checks the result. A rejected result clears the password,
 * shows the messages and uses up one of three tries. Success, or running out of tries, completes
 * the task with the outcome and closes the popup. An exception only shows an error message and
 * does not use up a try.
 */
using BatMobile.Services;
using SolbeRia.PCL.SDK.Authentication;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BatMobile.Skeleton.Authentication
{
    public class RelogViewModel : ObservableObject
    {
        /// <summary>
        /// A new one is created on each ConnectAsync call; TrySetResult is used, so a second
        /// completion attempt is ignored.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;
        private RelogPopup _popup;

        protected AuthenticationHelper _authHelper;

        protected bool _isLoading;

        protected string _username;
        protected string _password;
        /// <summary>
        /// Starts at 3 in the constructor; each rejected result, but not an exception, lowers it,
        /// and it never drops below zero.
        /// </summary>
        protected int _nbTriesLeft;

        public string Username
        {
            get => _username;
            set { _username = value; OnPropertyChanged(); }
        }

        public string Password
        {
            get => _password;
            set { _password = value; OnPropertyChanged(); }
        }

        public int NbTriesLeft
        {
            get => _nbTriesLeft;
            set { _nbTriesLeft = value; OnPropertyChanged(); }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set { _isLoading = value; OnPropertyChanged(); }
        }

        public ICommand ConnectionCommand { get; protected set; }

        public RelogViewModel()
        {
            // Prefilled from the current session user; the user only enters the password.
            _username = ApplicationServices.Session.CurrentUser.Username;
            _nbTriesLeft = 3;
            _authHelper = new AuthenticationHelper(AppViewModel.Instance);

            ConnectionCommand = new MutexAsyncCommand(ConnectionTryAsync);
        }

        protected async Task ConnectionTryAsync()
        {
            IsLoading = true;

            try
            {
                // attempt to authenticate
                AuthenticationInfos res = await _authHelper.TryAuthenticateAsync(_username, Password, ApplicationServices.Session.Space);

                // The tokens are written to the shared OAuth2Service before the result is checked.
                OAuth2Service.Instance.Tokens.AccessToken = res.AccessToken;
                OAuth2Service.Instance.Tokens.RefreshToken = res.RefreshToken;

                // handle result
                var accesGranted = await HandleConnectionAsync(res.AuthenticationResult, ApplicationServices.Session);
                // Example: starting from 3, three rejected attempts give 2, 1 and then 0; at 0 the
                // popup closes with false.
                if (!accesGranted && NbTriesLeft > 0) NbTriesLeft--;

                if (accesGranted || NbTriesLeft <= 0)
                {
                    _tcs?.TrySetResult(accesGranted);
                    await DisplayPopupService.Instance.ClosePopupAsync(_popup);
                }
            }
            // error
            catch (Exception e)
            {
                await HandleConnectionExceptionAsync(e);
            }
            finally
            {
                // Runs after success, failure or an exception, so the loading state is always
                // reset.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Uses the unknown-error text by default; a UriFormatException gets the malformed-URI text
        /// instead.
        /// </summary>
        protected Task HandleConnectionExceptionAsync(Exception e)
        {
            string message = Wording.Skeleton.authenticationUnknownError;

            if (e is UriFormatException) message = Wording.Skeleton.uriMalformedError;

            return ApplicationServices.Messager.MessageAsync(Wording.Skeleton.connecFailedTitle, message, Wording.Skeleton.ok);
        }

        protected async Task<bool> HandleConnectionAsync(AuthenticationResult result, Session session)
        {
            // Only a result carrying the Success flag grants access, and the password is kept in
            // that case.
            if (result.HasFlag(AuthenticationResult.Success))
                return true;

            // The bound password field is emptied before the failure messages, ready for the next
            // attempt.
            Password = string.Empty;

            await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.connecFailedTitle, await result.ToMultiMessageAsync(), Wording.Skeleton.ok);

            return false;
        }

        public async Task<bool> ConnectAsync()
        {
            _popup = new RelogPopup(this);
            await DisplayPopupService.Instance.PushPopupAsync(_popup);

            _tcs = new TaskCompletionSource<bool>();

            // Resolves only when an attempt succeeds or the tries run out, not when the popup is
            // shown.
            return await _tcs.Task;
        }
    }
}
