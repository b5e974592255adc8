// Stand-in for the Microsoft.AppCenter.Crashes package. A crash service is not rebuilt: nothing is
// sent, tracked errors are dropped, and no crash report is ever held for the user's confirmation.
using System;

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
        public static ShouldAwaitUserConfirmationCallback ShouldAwaitUserConfirmation { get; set; }

        public static void TrackError(Exception exception)
        {
        }

        /// <summary>
        /// No report waits for the user here, so there is nothing to send or drop.
        /// </summary>
        public static void NotifyUserConfirmation(UserConfirmation userConfirmation)
        {
        }
    }
}
