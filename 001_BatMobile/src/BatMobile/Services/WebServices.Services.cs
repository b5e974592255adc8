/*
 * Wraps an awaited service call so that lost connectivity and failures come back as a status
 * object instead of an exception. Both public HandleWebServiceAsync overloads feed one generic
 * core. The core checks the connection and awaits the task. On failure it builds a user-facing
 * message, may show it in a dialog, and returns a result carrying the caught exception and, for
 * typed tasks, a default value. Version and server-status errors reported by the API go to
 * dedicated handlers, which prompt for an app update or log out. The options decide whether
 * dialogs appear and whether logout is allowed.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using BatMobile.CouchDB.Exceptions;
using BatMobile.SDK.Utils.Exceptions;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization.Exceptions;
using BatMobile.Skeleton.Save;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Services
{
    using Wording = BatMobile.Wording.Skeleton;

    public static class WebServicesService
    {
        /// <summary>
        /// The type argument only decides whether the result is typed. A Task&lt;T&gt; yields a
        /// result carrying its value, and any other task yields a plain result.
        /// </summary>
        private static async Task<HandleWebServiceResult> HandleWebServiceBaseAsync<T>(
            Task serviceTask, HandleWebServiceOptions options = null)
        {
            // Null options mean both dialogs and logout are allowed.
            options = options ?? new HandleWebServiceOptions(true, true);

            try
            {
                // The task is not awaited when offline; the throw goes to the general catch, which
                // shows the no-connection retry message.
                if (!ConnectionHelper.HasInternetConnection)
                {
                    throw new ConnectionFailedException();
                }

                if (serviceTask is Task<T> serviceTypedTask)
                {
                    return new HandleWebServiceResult<T>(await serviceTypedTask, HandleWebServiceStatus.Success);
                }

                await serviceTask;
                return new HandleWebServiceResult(HandleWebServiceStatus.Success);
            }
            catch (SpaceAccessForbiddenException e)
            {
                // Listed first so it is matched ahead of the broader catches; it returns a
                // critical error without showing any dialog.
                return GetHandleResultFromService<T>(serviceTask, HandleWebServiceStatus.CriticalError, e);
            }
            catch (ApiException apiException)
            {
                // Default text lists the raw API details; below it is replaced by a custom message
                // or cleared when the error body is recognised.
                var message = $"{Wording.unknownRequestError}\n" +
                              $"{apiException.StatusCode}\n" +
                              $"{apiException.Content}\n" +
                              $"{apiException.Service}\n" +
                              $"{apiException.Message}\n" +
                              $"{apiException.GetType().Name}";

                // Without a parsed error body the raw text is kept and the status stays plain
                // Error.
                var aed = apiException.GetApiErrorDto();
                if (aed != null)
                {
                    if (apiException.IsVersionException())
                    {
                        await ManageVersionExceptionAsync(apiException.ToVersionException());
                        // Cleared because the version handler has already prompted the user; that
                        // prompt appears whatever CanShowErrorMessage says.
                        message = null;
                    }
                    else if(apiException.IsStatusErrorException())
                    {
                        // The status handler applies the options itself, so the message is cleared
                        // to avoid a second dialog.
                        await ManageStatusErrorExceptionAsync(aed.Infos, options);
                        message = null;
                    }
                    else if (aed.IsKnownError(out var error))
                    {
                        var customMessage = error.Value.GetCustomMessage();
                        // A blank custom message keeps the detailed default text.
                        message = string.IsNullOrWhiteSpace(customMessage) ? message : customMessage;
                    }
                }

                if (options.CanShowErrorMessage && !string.IsNullOrEmpty(message))
                {
                    await AppViewModel.Instance.MessageAsync(string.Empty, message, Wording.ok);
                }

                // StatusException only when the body parsed and was a status error; every other
                // API failure, version errors included, is reported as Error.
                return GetHandleResultFromService<T>(serviceTask, aed != null && apiException.IsStatusErrorException() ? HandleWebServiceStatus.StatusException : HandleWebServiceStatus.Error, apiException);
            }
            catch (Exception exception)
            {
                string message = String.Empty;

                switch (exception)
                {
                    case ConnectionFailedException _:
                        message = Wording.noInternetConnectionRetry;
                        break;
                    
                    case WebException we:
                        if (we.IsSslFailureException())
                        {
                            message = $" {Wording.sslError}\n" +
                                      $"{we.Message}\n" +
                                      $"{exception.GetType().Name}";
                            break;
                        }
                        
                        message = $"{Wording.serverError}\n" +
                                  $"{we.Status}\n" +
                                  $"{we.Message}\n" +
                                  $"{exception.GetType().Name}";
                        break;

                    case null:
                        message = $"{Wording.unknownError}\n";
                        break;

                    default:
                        // Network-type failures that are not a WebException get the server-error
                        // wording; anything else gets the unknown-request wording.
                        if (exception.IsNetWorkException())
                        {
                            message = $"{Wording.serverError}\n" +
                                      $"{exception.Message}\n" +
                                      $"{exception.GetType().Name}\n";
                        }
                        else
                        {
                            message = $"{Wording.unknownRequestError}\n" +
                                      $"{exception.Message}\n" +
                                      $"{exception.GetType().Name}\n";
                        }
                        break;
                }
              
                // Unlike the API branch there is no empty check; every case above assigns a
                // message.
                if (options.CanShowErrorMessage)
                {
                    await AppViewModel.Instance.MessageAsync(string.Empty, message, Wording.ok);
                }

                return GetHandleResultFromService<T>(serviceTask, HandleWebServiceStatus.Error, exception);
            }
        }

        /// <summary>
        /// Failures still produce a typed result for typed tasks, holding default(T); a failed
        /// Task&lt;int&gt; gives Result 0.
        /// </summary>
        private static HandleWebServiceResult GetHandleResultFromService<T>(Task serviceTask, HandleWebServiceStatus status, Exception exception = null)
        {
            return serviceTask is Task<T>
                ? new HandleWebServiceResult<T>(default(T), status, exception)
                : new HandleWebServiceResult(status, exception);
        }

        /// <summary>
        /// T is object here, so only a Task&lt;object&gt; gets a typed result; a
        /// Task&lt;string&gt;, for example, is not a Task&lt;object&gt; and gets a plain one.
        /// </summary>
        public static async Task<HandleWebServiceResult> HandleWebServiceAsync(
            Task serviceTask, HandleWebServiceOptions options = null)
        {
            return await HandleWebServiceBaseAsync<object>(serviceTask, options);
        }

        public static async Task<HandleWebServiceResult<T>> HandleWebServiceAsync<T>(Task<T> serviceTask, HandleWebServiceOptions options = null)
        {
            // The cast never yields null: for a Task<T> the success path and every catch build a
            // HandleWebServiceResult<T>.
            return await HandleWebServiceBaseAsync<T>(serviceTask, options) as HandleWebServiceResult<T>;
        }

        public static async Task ManageVersionExceptionAsync(VersionException versionException)
        {
            // A null exception does nothing and shows no prompt.
            if (versionException != null)
            {
                var result = await ApplicationServices.Messager.MessageAsync(
                    Wording.error,
                    versionException.Message,
                    Wording.updateAppButton,
                    Wording.closeButton);

                // A true answer from the two-button dialog opens the application market.
                if (result)
                {
                    await ApplicationServices.OpenApplicationMarketAsync();
                }
            }
        }
        

        public static async Task ManageStatusErrorExceptionAsync(SerializedServerState serverState, HandleWebServiceOptions options)
        {
            // An On status, or a null state, does nothing.
            if (serverState != null && serverState.Status != ServerStateStatus.On)
            {
                // Only an Off status logs out, and only when the options allow it; other non-On
                // statuses just show the info message.
                if(serverState.Status == ServerStateStatus.Off && options.CanLogout)
                {
                    await AppViewModel.Instance.Logout();
                    // Popups are closed after the logout completes.
                    await DisplayPopupService.Instance.CloseAllPopupAsync();
                }
                
                if(options.CanShowErrorMessage)
                {
                    await ApplicationServices.Messager.MessageAsync(
                        Wording.serverConnectionError,
                        serverState.Info,
                        Wording.ok);
                }
            }
        }
    }
    
    /// <summary>
    /// Flags passed through to the core and the status handler; the core treats null as both true.
    /// </summary>
    public class HandleWebServiceOptions
    {
        public bool CanShowErrorMessage { get; set; }
        public bool CanLogout { get; set; }

        public HandleWebServiceOptions(bool canShowErrorMessage, bool canLogout)
        {
            CanShowErrorMessage = canShowErrorMessage;
            CanLogout = canLogout;
        }
    }
    /// <summary>
    /// Untyped outcome: Error stays null on success and holds the caught exception otherwise.
    /// </summary>
    public class HandleWebServiceResult
    {
        public HandleWebServiceStatus Status { get; set; }
        public Exception Error { get; set; }

        public HandleWebServiceResult(HandleWebServiceStatus status = HandleWebServiceStatus.Success, Exception exception = null)
        {
            Status = status;
            Error = exception;
        }
    }

    public class HandleWebServiceResult<T> : HandleWebServiceResult
    {
        /// <summary>
        /// Holds the awaited value on success and default(T) on any failure.
        /// </summary>
        public T Result { get; set; }

        public HandleWebServiceResult(T result, HandleWebServiceStatus status = HandleWebServiceStatus.Success, Exception exception = null) : base(status, exception)
        {
            Result = result;
        }
    }
}
