// Stand-in for the Microsoft.AppCenter.Crashes package. Nothing is sent: the errors tracked are kept
// in memory (TrackedErrors), and no crash report is ever held for the user's confirmation.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public delegate bool ShouldAwaitUserConfirmationCallback();

    public enum UserConfirmation
    {
        DontSend,
        Send,
        AlwaysSend
    }

    public static class Crashes
    {
        private static readonly List<Exception> _trackedErrors = new List<Exception>();

        public static ShouldAwaitUserConfirmationCallback ShouldAwaitUserConfirmation { get; set; }

        /// <summary>
        /// The errors given to TrackError, oldest first.
        /// </summary>
        public static IReadOnlyList<Exception> TrackedErrors
        {
            get { lock (_trackedErrors) return _trackedErrors.ToArray(); }
        }

        public static void TrackError(Exception exception)
        {
            lock (_trackedErrors) _trackedErrors.Add(exception);
        }

        /// <summary>
        /// No report waits for the user here, so there is nothing to send or drop.
        /// </summary>
        public static void NotifyUserConfirmation(UserConfirmation userConfirmation)
        {
        }
    }
}
