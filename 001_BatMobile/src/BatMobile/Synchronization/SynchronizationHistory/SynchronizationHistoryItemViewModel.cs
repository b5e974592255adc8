/*
 * Wraps one SynchronizationError for display in the history list. It exposes the error's fields
 * and a command that opens a popup showing this item.
 */
using SolbeRia.XForms.SDK.Utils;
using System;
using BatMobile.Database.Accessors;
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.SynchronizationHistory;
using BatMobile.Site.Models;

namespace BatMobile.Synchronization.SynchronizationHistory
{
    public class SynchronizationHistoryItemViewModel : ObservableObject
    {
        /// <summary>
        /// The properties below read this field on every get and raise no change notifications, so
        /// replacing it won't refresh bindings.
        /// </summary>
        public SynchronizationError SynchronizationError;
        public string Type => SynchronizationError.Type;
        public string Message => SynchronizationError.Message;
        public string StackTrace => SynchronizationError.StackTrace;
        /// <summary>
        /// Converts to local time. A time of 14:07:09 shows as 14h07m09s after the year-month-day
        /// part.
        /// </summary>
        public string TextDate => SynchronizationError.Date.ToLocalTime().ToString("yyyy-MM-dd HH\\hmm\\mss\\s");
        public string Version => SynchronizationError.Version;
        public DateTime Date => SynchronizationError.Date;
        public MutexAsyncCommand ShowMessageCommand { get; set; }

        public SynchronizationHistoryItemViewModel(SynchronizationError synchronizationErrorModel)
        {
            SynchronizationError = synchronizationErrorModel;
            this.ShowMessageCommand = new MutexAsyncCommand(ShowError);
        }

        private async Task ShowError()
        {

            await DisplayPopupService
                                .Instance
                                .PushPopupAsync(new SynchronizationErrorPopup(this));
        }
    }
}
