/*
 * Turns a synchronization exception into a bindable report item. The static factory asks a
 * classifier for a title and message based on the exception's runtime type, then passes them to
 * the constructor. Each property setter raises a change notification under that property's name so
 * bound views refresh. A command flips the details flag each time it runs.
 */
using System;
using System.Net;
using BatMobile.CouchDB.Exceptions;
using BatMobile.SDK.Utils.Exceptions;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Synchronization.Report
{
    public class ErrorItemViewModel : ObservableObject
    {
        private string _title;
        private string _message;
        /// <summary>
        /// Starts false because the constructor never sets it, so details stay hidden until the
        /// toggle command first runs.
        /// </summary>
        private bool _isDetailsVisible;
        private string _reference;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                // Raised on every assignment, even when the new value equals the old one.
                OnPropertyChanged("Title");
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        public bool IsDetailsVisible
        {
            get => _isDetailsVisible;
            set
            {
                _isDetailsVisible = value;
                OnPropertyChanged("IsDetailsVisible");
            }
        }

        public string Reference
        {
            get => _reference;
            set
            {
                _reference = value;
                OnPropertyChanged("Reference");
            }
        }

        public Command ToggleDetailsVisibilityCommand { get; set; }

        public ErrorItemViewModel(string reference, string title, string message)
        {
            Reference = reference;
            Title = title;
            Message = message;
            // The command parameter is ignored; each execution simply inverts the current flag.
            ToggleDetailsVisibilityCommand = new Command(ToggleDetailsVisibility);
        }

        /// <summary>
        /// Cases are tested top to bottom and the first match wins. Messages join their parts with
        /// newlines and end with the exception's type name, except for the null case.
        /// </summary>
        static (string, string) GetErrorDetails(Exception exception)
        {
            string title;
            string message;
            var caughtException = exception;

            switch (caughtException)
            {
                case ConnectionFailedException _:
                    title = Wording.Skeleton.connecFailedTitle;
                    message = Wording.Skeleton.noInternetConnection;
                    break;
                // A WebException is split on whether the extension reports an SSL failure. The SSL
                // message leaves out the Status value that the other server-error message
                // includes.
                case WebException webException:
                    title = Wording.Skeleton.connecFailedTitle;
                    if (webException.IsSslFailureException())
                        message = $" {Wording.Skeleton.sslError}\n{webException.Message}\n{exception.GetType().Name}";
                    else
                        message = $"{Wording.Skeleton.serverError}\n{webException.Status}\n{webException.Message}\n{exception.GetType().Name}";
                    break;
                case ApiException apiException:
                    title = Wording.Skeleton.syncErrorTitle;
                    // For example, an ApiException yields the sync title plus lines for status
                    // code, content, service, message and type name.
                    message = $"{Wording.Skeleton.syncError}\n{apiException.StatusCode}\n{apiException.Content}\n{apiException.Service}\n{apiException.Message}\n{exception.GetType().Name}";
                    break;
                // Type patterns never match null, so a null exception reaches only this case. The
                // default branch can therefore read exception.Message.
                case null:
                    title = Wording.Skeleton.syncErrorTitle;
                    message = $"{Wording.Skeleton.syncError}\n{Wording.Skeleton.unknownError}";
                    break;
                default:
                {
                    // For other exception types, the extension's network test decides between the
                    // connection-failure title and the general sync-error title.
                    if (exception.IsNetWorkException())
                    {
                        title = Wording.Skeleton.connecFailedTitle;
                        message = $"{Wording.Skeleton.serverError}\n{exception.Message}\n{exception.GetType().Name}";
                    }
                    else
                    {
                        title = Wording.Skeleton.syncErrorTitle;
                        message = $"{Wording.Skeleton.syncError}\n{exception.Message}\n{exception.GetType().Name}";
                    }

                    break;
                }
            }

            return (title, message);
        }

        void ToggleDetailsVisibility(object obj)
        {
            IsDetailsVisible = !IsDetailsVisible;
        }

        /// <summary>
        /// Reference is not inspected here; it is handed to the constructor as given.
        /// </summary>
        public static ErrorItemViewModel BuildErrorVMFromException(Exception exception, string reference)
        {
            var tuple = GetErrorDetails(exception);
            return new ErrorItemViewModel(reference, tuple.Item1, tuple.Item2);
        }
    }
}
