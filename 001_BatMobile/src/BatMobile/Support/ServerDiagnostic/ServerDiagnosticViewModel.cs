/*
 * Builds a plain-text diagnostic report in Response and can mail it to support as an attachment.
 * Launching a diagnostic clears Response and then appends three sections in order: device
 * connectivity, a server metadata request, and a sign-in check with the entered credentials.
 * Failures in the server and user steps are written into the report by LogException instead of
 * being thrown. IsLoading enables or disables the launch command, and a non-empty Response enables
 * the send command, so a report must be produced before it can be sent.
 */
using BatMobile.CouchDB;
using BatMobile.CouchDB.Connection;
using BatMobile.CouchDB.Exceptions;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Users;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Users;
using BatMobile.Utils;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using SolbeRia.PCL.SDK.Authentication;
using SolbeRia.PCL.SDK.Authentication.Model;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Support.ServerDiagnostic
{
    public class ServerDiagnosticViewModel : ObservableObject
    {
        #region Fields
        private string currentUsername;
        private string currentPassword;
        /// <summary>
        /// Recipient for the diagnostic mail built in SendDiagnosticAsync.
        /// </summary>
        private readonly string supportMail = "assistance@helpdesk.example";
        /// <summary>
        /// Appended after each report section so the sections read apart in the text file.
        /// </summary>
        private readonly string separator = "\n\n-----------------------\n\n";
        private string response;
        #endregion

        #region Properties
        public string CurrentUsername { get => currentUsername; set
            {
                currentUsername = value;
                OnPropertyChanged(nameof(CurrentUsername));
            }
        }
        public string CurrentPassword { get => currentPassword; set
            {
                currentPassword = value;
                OnPropertyChanged(nameof(CurrentPassword));
            }
        }

        #region Response
        /// <summary>
        /// Every += on this property runs the setter, so each appended fragment raises change
        /// notifications and re-evaluates whether sending is allowed.
        /// </summary>
        public string Response
        {
            get => response;
            set
            {
                response = value;
                OnPropertyChanged(nameof(Response));
                OnPropertyChanged(nameof(CanSendDiagnostic));

                // Relies on the constructor having created SendDiagnosticCommand before Response
                // is first assigned.
                SendDiagnosticCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Sending stays disabled until a diagnostic has written at least one character.
        /// </summary>
        public bool CanSendDiagnostic => !String.IsNullOrEmpty(Response);
        #endregion

        #region IsLoading
        bool isLoading;
        public bool IsLoading { get =>  isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
                OnPropertyChanged(nameof(CanLaunchDiagnostic));

                // Toggling IsLoading also toggles the launch command, which prevents a second
                // diagnostic or a send from overlapping a running one.
                LaunchDiagnosticCommand.ChangeCanExecute();
            }
        }

        public bool CanLaunchDiagnostic => !IsLoading;
        #endregion

        #region ClosePopupCommand
        public MutexAsyncCommand ClosePopupCommand { get; private set; }
        #endregion

        #region LaunchDiagnosticCommand
        public MutexAsyncCommand LaunchDiagnosticCommand { get; private set; }
        #endregion

        #region SendDiagnosticCommand
        public MutexAsyncCommand SendDiagnosticCommand { get; private set; }
        #endregion
        #endregion

        public ServerDiagnosticViewModel()
        {
            // The command parameter is the popup page to close.
            ClosePopupCommand = new MutexAsyncCommand<PopupPage>(ClosePopup);

            LaunchDiagnosticCommand = new MutexAsyncCommand(
                LaunchDiagnosticAsync,
                () => CanLaunchDiagnostic);

            SendDiagnosticCommand = new MutexAsyncCommand(
                SendDiagnosticAsync,
                () => CanSendDiagnostic);
        }

        #region Private Methods
        /// <summary>
        /// Saves the current report to a timestamped file in the cache directory and mails it with
        /// the configured API host in the body.
        /// </summary>
        private async Task SendDiagnosticAsync()
        {
            var date = DateTime.Now;
            // Builds a digits-only stamp from the year followed by two-digit month, day, hour,
            // minute and second, so a time of 09:05:03 contributes "090503".
            var dateNumber = $"{date.Year}{date:MM}{date:dd}{date:HH}{date:mm}{date:ss}";
            var filePath = System.IO.Path.Combine(FileSystem.CacheDirectory, "server_diagnostic_" + dateNumber + ".txt");

            try
            {
                IsLoading = true;
                await IOHelper.WriteFile(filePath, Response);

                await ContactService.SendMail(
                    supportMail,
                    Wording.Business.diagnosticMailSubject,
                    string.Format(Wording.Business.diagnosticMailBody, new ServerSettings().DefaultHostApi),
                    new List<EmailAttachment> { new EmailAttachment(filePath) });
            }
            catch (FeatureNotSupportedException)
            {
                await Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.phoneMailError, Wording.Skeleton.ok);
            }
            catch (Exception)
            {
                await Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.unexpectedError, Wording.Skeleton.ok);
            }
            finally
            {
                // Runs on success and on both error paths, so the launch command is always enabled
                // again.
                IsLoading = false;
            }
        }

        private async Task ClosePopup(PopupPage popup)
        {
            await DisplayPopupService.Instance.ClosePopupAsync(popup);
        }

        /// <summary>
        /// Clearing Response first disables sending until the new report has text. The steps run in
        /// sequence, each appending its own section.
        /// </summary>
        private async Task LaunchDiagnosticAsync()
        {
            IsLoading = true;
            Response = String.Empty;

            DiagnoseInternetConnectivity();
            await DiagnoseServer();
            var user = await DiagnoseUser();

            IsLoading = false;
        }

        private void DiagnoseInternetConnectivity()
        {
            Response += "Checking connectivity...";

            // Lists the active connection profiles, such as WiFi or cellular, as a comma-separated
            // line under the overall network access state.
            var connection = Connectivity.ConnectionProfiles.ToList();
            var connectionProfiles = string.Join(",", connection.Select(p => p.ToString()).ToArray());
            Response += $"\n\nConnectivity status:\n{Connectivity.NetworkAccess}";
            Response += $"\n\nConnectivity profiles:\n{connectionProfiles}";

            Response += separator;
        }

        private async Task DiagnoseServer()
        {
            // The host written here is read from a new ServerSettings, which is the same source
            // the sign-in step uses.
            Response += $"Checking {new ServerSettings().DefaultHostApi}...";
            try
            {
                // Uses a client configuration without authentication, so this step checks that the
                // server is reachable independently of the user's credentials.
                var serverMetaService = new ServerMetaService(new DefaultNoAuthClientConfig());
                var serverMeta = await serverMetaService.GetServerMetaAsync().NoSync();

                // On success, the server metadata is written into the report as indented JSON.
                Response += $"\n\nSuccess:\n{JsonConvert.SerializeObject(serverMeta, Formatting.Indented)}";
            }
            catch (Exception e)
            {
                LogException(e);
            }

            Response += separator;
        }

        private async Task<UserDto> DiagnoseUser()
        {
            Response += "Checking user...";

            UserDto user = null;

            try
            {
                // Without both credentials, the method records why and returns null early. Because
                // this return is inside the try, the separator at the end is not appended for this
                // case.
                if (string.IsNullOrEmpty(currentUsername) || string.IsNullOrEmpty(currentPassword))
                {
                    Response += $"\n\nCan't check user:\nLogin or password missing.";
                    return user;
                }

                var serverSettings = new ServerSettings();
                // Points the shared OAuth2 service at the configured host and endpoints before
                // signing in.
                OAuth2Service.Instance.Init(
                    serverSettings.DefaultHostApi, // Host
                    serverSettings.DefaultWebServiceName, // Directory
                    WSConsts.OAUTH2_LOGIN, // Login endpoint
                    WSConsts.OAUTH2_REFRESH, // Refresh endpoint
                    WSConsts.OAUTH2_EXCHANGE, // Exchange endpoint
                    null); // HTTP client
                var clientConfig = new OAuth2ClientConfig(null);

                Tokens tokens = await OAuth2Service.Instance.SignInAsync(currentUsername, currentPassword).NoSync();
                // The access token has to be on the client configuration before CurrentUserService
                // is created and used.
                clientConfig.UpdateAuthenticationHeader(tokens.AccessToken);
                var currentUserService = new CurrentUserService(clientConfig);

                // This authenticated request is what confirms that the credentials and token work.
                user = await currentUserService.GetCurrentUserAsync();
                // Authentication is OK if the current user has been successfully fetched
                Response = Response + $"\n\nUser authentication successful ({user.Username}).";
            }
            catch (Exception e)
            {
                LogException(e);
            }
            
            // Reached after success or a logged exception, and closes the user section.
            Response += separator;

            return user;
        }

        /// <summary>
        /// Appends the exception details to the report according to its type. API errors include
        /// the status code and response content, web errors include the WebException status, and
        /// any other exception gets its message and stack trace.
        /// </summary>
        private void LogException(Exception e)
        {
            if (e is ApiException apiException)
            {
                Response += $"\n\nAPI Exception\n\nRequest status code:\n{apiException.StatusCode}\n\nMessage:\n{apiException.Message}\n\nContent:\n{apiException.Content}\n\nStack trace:\n{apiException.StackTrace}";
            }
            else if (e is WebException webException)
            {
                Response += $"\n\nWeb Exception\n\nRequest status code:\n{webException.Status}\n\nMessage:\n{webException.Message}\n\nStack trace:\n{webException.StackTrace}";
            }
            else
            {
                Response = Response + "\n\nUnknown error\n\nMessage:\n" + e.Message + "\n\nStack trace:\n" + e.StackTrace;
            }
        }
        #endregion
    }
}
