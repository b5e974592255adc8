/*
 * View model for a server settings panel: a host, an automatic mode switch, and enable flags for
 * the host entry and the SSL switch, each raising a property change. Each real change of Host
 * cancels the previous ping's token source, creates a new one and starts a background request to
 * /meta on that host. The result is published in CloudPingCurrentState. Turning IsAuto on restores
 * the default host and disables both inputs. The diagnostic command opens a popup built from the
 * stored credentials and the current Host.
 */
using System;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Support.ServerDiagnostic;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.Authentication
{
    public class AuthenticationSettingsPanelViewModel : ObservableObject
    {
        #region Properties

        private string _host;
        public string Host
        {
            get
            {
                return _host;
            }
            set
            {
                var oldValue = _host;
                _host = value;
                OnPropertyChanged(nameof(Host));

                // The notification fires even for an equal value, but a ping restarts only on a
                // real change. The old source is cancelled first so a ping still running for the
                // previous host is stopped.
                if (oldValue != value)
                {
                    _cloudPingToken?.Cancel();
                    _cloudPingToken = new CancellationTokenSource();
                    // The task is discarded, so PingCloudAsync handles its own exceptions and this
                    // setter never awaits it.
                    var unused = PingCloudAsync();
                }
            }
        }

        private bool _isAuto;
        public bool IsAuto
        {
            get
            {
                return _isAuto;
            }
            set
            {
                var oldvalue = _isAuto;
                _isAuto = value;
                OnPropertyChanged(nameof(IsAuto));
                // Only a real change re-applies the mode, so assigning the same value does not
                // reset Host.
                if (oldvalue != _isAuto)
                    OnSwitchAuto();
            }
        }

        private bool _isEntryHostEnabled;
        public bool IsEntryHostEnabled
        {
            get
            {
                return _isEntryHostEnabled;
            }
            set
            {
                _isEntryHostEnabled = value;
                OnPropertyChanged(nameof(IsEntryHostEnabled));
            }
        }

        private bool _isSwitchSSLEnabled;
        public bool IsSwitchSSLEnabled
        {
            get
            {
                return _isSwitchSSLEnabled;
            }
            set
            {
                _isSwitchSSLEnabled = value;
                OnPropertyChanged(nameof(IsSwitchSSLEnabled));
            }
        }


        private CloudPingState _cloudPingCurrentState;
        public CloudPingState CloudPingCurrentState
        {
            get
            {
                return _cloudPingCurrentState;
            }
            set
            {
                _cloudPingCurrentState = value;
                OnPropertyChanged(nameof(CloudPingCurrentState));
            }
        }

        private CancellationTokenSource _cloudPingToken;


        public MutexAsyncCommand OpenDiagnosticPopupCommand { get; set; }

        /// <summary>
        /// Setting Host pings the default host. IsAuto then goes from false to true and calls
        /// OnSwitchAuto, which assigns the same Host, so no second ping starts.
        /// </summary>
        public AuthenticationSettingsPanelViewModel()
        {
            Host = ServerSettings.DefaultHostApi;
            IsAuto = true;
            IsEntryHostEnabled = false;
            IsSwitchSSLEnabled = false;
            OpenDiagnosticPopupCommand = new MutexAsyncCommand(OpenDiagnosticPopupAsync);
        }

        /// <summary>
        /// Both fields are read when the command runs, so they must be set before it is invoked.
        /// </summary>
        public string DiagnosticUsername;
        public string DiagnosticPassword;

        private async Task OpenDiagnosticPopupAsync()
        {
            await DisplayPopupService.Instance.PushPopupAsync(
                new ServerDiagnosticPopup(new ServerDiagnosticViewModel(DiagnosticUsername, DiagnosticPassword, Host))
            );
        }

        #endregion

        private async Task PingCloudAsync()
        {
            // This call's source is captured so that the finally block clears the field only if no
            // newer ping has replaced it.
            var pingToken = _cloudPingToken;
            CloudPingCurrentState = CloudPingState.Loading;
            // With no usable host, the request is skipped and the state returns to None.
            if (string.IsNullOrWhiteSpace(Host))
            {
                CloudPingCurrentState = CloudPingState.None;
                return;
            }
            try
            {
                // The request carries no authentication header and uses the current token. A true
                // result maps to Responding and false to NotResponding.
                var cloudResponse = await WebServicesClient.GetSuccessCode("/meta", null,
                    new BasicAuthClientConfig((AuthenticationHeaderValue)null, Host, ServerSettings.DefaultWebServiceName),
                    _cloudPingToken.Token).NoSync();
                CloudPingCurrentState = cloudResponse ? CloudPingState.Responding : CloudPingState.NotResponding;
            }
            catch (OperationCanceledException)
            {
                //esta excepcion es por kill la operacion async, no por que no se resolvió un request
                return;
            }
            catch (Exception)
            {
                // Any other exception from the request is reported as NotResponding.
                CloudPingCurrentState = CloudPingState.NotResponding;
            }
            finally
            {
                // This is a reference comparison: if Host changed meanwhile, the field holds a
                // newer source that must stay available for cancelling.
                if (_cloudPingToken == pingToken)
                    _cloudPingToken = null;
            }
        }

        /// <summary>
        /// Auto mode restores the default host, which pings it only if Host differed, and disables
        /// both inputs. Manual mode just enables them and keeps Host.
        /// </summary>
        public void OnSwitchAuto()
        {
            if (IsAuto)
            {
                Host = ServerSettings.DefaultHostApi;
                IsEntryHostEnabled = false;
                IsSwitchSSLEnabled = false;
            }
            else
            {
                IsEntryHostEnabled = true;
                IsSwitchSSLEnabled = true;
            }
        }

        //Metodo para los casos en que llamo a la Synchro
        public void InitializeWithUserConnection(IUserConnection uc)
        {
            // Only a connection with Auto false is applied. Turning IsAuto off enables both
            // inputs, then Host takes the connection's value and pings it if it changed.
            if (uc.Auto == false)
            {
                IsAuto = uc.Auto;
                Host = uc.HostApi;
            }
        }
    }
}
