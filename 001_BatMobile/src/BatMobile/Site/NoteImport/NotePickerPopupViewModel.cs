/*
 * Shows a note picker popup and turns its outcome into an awaitable result. PickNoteAsync creates
 * a TaskCompletionSource, pushes the popup bound to this view model and then loads OAuth tokens.
 * It then waits until SetResult (given JSON from the popup) or CancelPicking completes the task.
 * Connection changes refresh the bound properties and retry the token exchange until the exchange
 * has been attempted while online.
 */
using BatMobile.Skeleton;
using Newtonsoft.Json;
using SolbeRia.PCL.SDK.Authentication;
using SolbeRia.PCL.SDK.Authentication.Model;
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.NoteImport
{
    public class NotePickerPopupViewModel : ObservableObject
    {
        /// <summary>
        /// Kept in a field so that SetResult can remove the same Handler delegate that the
        /// constructor subscribed.
        /// </summary>
        private WeakEventHandler<ConnectionChangedEventArgs> _connectionChangedHandler;

        private bool _isLoaded;
        /// <summary>
        /// A new one is created on each PickNoteAsync call. SetResult and CancelPicking both use
        /// TrySetResult, so only the first completion counts.
        /// </summary>
        protected TaskCompletionSource<NoteWebViewDto> _tcs;

        public event EventHandler OnTokensChanged;

        public Command CancelPickingCommand { get; private set; }

        public bool HasInternetConnection
        {
            get => ConnectionHelper.HasInternetConnection;
        }

        public Tokens Tokens { get; private set; }
        public string SiteId { get; private set; }

        public bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }
            set
            {
                // Also raises a change for DisplayConnectivityErrorMessage, because that property
                // is computed from this flag.
                _isLoaded = value;
                OnPropertyChanged(nameof(IsLoaded));
                OnPropertyChanged(nameof(DisplayConnectivityErrorMessage));
            }
        }

        public bool DisplayConnectivityErrorMessage
        {
            // True only while offline and before tokens are loaded. Once IsLoaded is set, the
            // message stays hidden even if the connection drops.
            get => !HasInternetConnection && !IsLoaded;
        }

        public NotePickerPopupViewModel()
        {
            CancelPickingCommand = new Command(CancelPicking);

            _connectionChangedHandler = new WeakEventHandler<ConnectionChangedEventArgs>(ConnectionHelper_ConnectionChanged);
            ConnectionHelper.ConnectionChanged += _connectionChangedHandler.Handler;
        }

        private async void ConnectionHelper_ConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(HasInternetConnection));
            OnPropertyChanged(nameof(DisplayConnectivityErrorMessage));
            // LoadTokensAsync catches its own exceptions, so this async void handler does not let
            // a failed exchange escape.
            await LoadTokensAsync();
        }

        public void CancelPicking()
        {
            BatMobile.Services.DisplayPopupService.Instance.CloseAllPopupAsync();
            // A null result tells the caller awaiting PickNoteAsync that no note was picked.
            _tcs.TrySetResult(null);
        }

        public void SetResult(string noteData)
        {
            try
            {
                // The popup is closed only when the payload parses. Malformed JSON completes with
                // null. The finally block unsubscribes from connection changes in both cases.
                var noteWebViewDto = JsonConvert.DeserializeObject<NoteWebViewDto>(noteData);
                BatMobile.Services.DisplayPopupService.Instance.CloseAllPopupAsync();
                _tcs.TrySetResult(noteWebViewDto);
            }
            catch (Exception)
            {
                _tcs.TrySetResult(null);
            }
            finally
            {
                ConnectionHelper.ConnectionChanged -= _connectionChangedHandler.Handler;
            }
        }

        public async Task<NoteWebViewDto> PickNoteAsync(string siteId)
        {
            SiteId = siteId;
            _tcs = new TaskCompletionSource<NoteWebViewDto>();

            var pickerPopup = new NotePickerPopup(this);
            // The popup is shown before the tokens are requested. The returned task finishes only
            // when the popup calls SetResult or CancelPicking.
            await BatMobile.Services.DisplayPopupService.Instance.PushPopupAsync(pickerPopup);
            await LoadTokensAsync();

            return await _tcs.Task;
        }

        public async Task LoadTokensAsync()
        {
            try
            {
                // When offline, nothing happens and IsLoaded stays false, so the next connection
                // change tries the exchange again.
                if (HasInternetConnection)
                {
                    if (!IsLoaded)
                    {
                        var clientPublicName = "app-web-notes-libres";
                        Tokens = await OAuth2Service.Instance.ExchangeTokens(clientPublicName, CancellationToken.None);
                        OnTokensChanged?.Invoke(this, null);
                        IsLoaded = true;
                    }
                }
            }
            catch
            {
                // A failed exchange still notifies listeners and marks loading as done, so later
                // connection changes do not retry it.
                OnTokensChanged?.Invoke(this, null);
                IsLoaded = true;
            }
        }
    }
}
