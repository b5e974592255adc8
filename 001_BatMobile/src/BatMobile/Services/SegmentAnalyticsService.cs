/*
 * Sends usage analytics to Segment for the signed-in user, keyed by an id derived from the user's
 * Id rather than the raw Id. InitializeService must run first to set up the client and the shared
 * options. IdentifyUser then records the user, starts a new session id and reports the current
 * page. TrackPage, TrackAction and the helpers send events only while the session allows tracking
 * and a user is identified, and they tag each event with the session id. CloseSession clears this
 * state until the next IdentifyUser, and each sending method drops any exception so tracking never
 * fails its caller.
 */
using BatMobile.FormTemplates.Audit;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Users;
using BatMobile.SDK.Utils.Security;
using BatMobile.SDK.Utils.Tracking;
using Segment;
using Segment.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Services
{
    public static class SegmentAnalyticsService
    {
        /// <summary>
        /// A non-null _trackedUser is the second gate besides CanTrack: only IdentifyUser sets it
        /// and CloseSession clears it.
        /// </summary>
        private static UserDto _trackedUser;
        private static ITrackablePage _lastTrackedPage;
        private static string _sessionId;

        private static Options _options;
        private static string _anonymousId;

        /// <summary>
        /// Both the session and its user setting are read on every call, so turning tracking off
        /// takes effect on the next event without clearing any state.
        /// </summary>
        private static bool CanTrack => ApplicationServices.Session != null && ApplicationServices.Session.UserSettings.IsTrackingAllowed;

        public static string AnonymousId
        {
            get
            {
                // Computed once from the tracked user and then cached. It stays null while no user
                // is tracked, and CloseSession resets it so the next identified user gets a fresh
                // value.
                if (_anonymousId == null && _trackedUser != null)
                {
                    _anonymousId = CryptoHelper.GetSHA256EncryptedString(_trackedUser.Id);
                }

                return _anonymousId;
            }
        }

        public static void InitializeService()
        {
            Analytics.Initialize("YOUR_SEGMENT_WRITE_KEY");

            // The context is attached to _options, which every Identify, Screen and Track call
            // passes, so its fields go out with each event.
            Options opts = new Options();
            var context = new Context();

            context.Add("ip", "0.0.0.0");

            _options = opts.SetContext(context);
        }

        public static async Task IdentifyUser()
        {
            try
            {
                var currentSession = ApplicationServices.Session;
                if (currentSession != null && CanTrack)
                {
                    _trackedUser = currentSession.CurrentUser;
                    // A new session id per identification groups every later Screen and Track
                    // event until CloseSession or the next IdentifyUser.
                    _sessionId = Guid.NewGuid().ToString();

                    // Demo sessions report Profile as Demo instead of the user type for the
                    // current space.
                    Analytics.Client.Identify(AnonymousId, new Traits
                    {
                        { "Profile", currentSession.IsDemoSession ? "Demo" : _trackedUser.GetUserType(currentSession.Space.SourceId).ToString() },
                        { "Application", AppSettingsManager.Settings[AppSetting.ProductName, string.Empty] }
                    }, _options);

                    // Reports the page already on screen, which may have been shown while no user
                    // was tracked and so was skipped by TrackPage.
                    if (AppViewModel.Instance?.Nav.CurrentPage is ContentPage page) {
                        TrackPage(page);
                    }
                }
            }
            catch {

            }
        }

        public static void CloseSession()
        {
            _trackedUser = null;
            _lastTrackedPage = null;
            _sessionId = null;
            _anonymousId = null;
        }

        public static void TrackPage(ContentPage page)
        {
            try
            {
                if (CanTrack && _trackedUser != null && page is ITrackablePage trackablePage)
                {
                    // TrackOnce suppresses only back-to-back repeats of the same page type. For
                    // pages A, A, B, A with A marked TrackOnce, the second A is skipped but the
                    // last A is sent because B came in between.
                    if (trackablePage.TrackOnce && _lastTrackedPage != null && _lastTrackedPage.GetType().Equals(trackablePage.GetType()))
                    {
                        return;
                    }

                    Analytics.Client.Screen(AnonymousId, trackablePage.FriendlyName, new Dictionary<string, object> { { "CustomSessionId", _sessionId } }, _options);
                    _lastTrackedPage = trackablePage;
                }
            }
            catch
            {

            }
        }

        public static void TrackAction(TrackingAction action, IDictionary<string, object> parameters = null)
        {
            try
            {
                if (CanTrack && _trackedUser != null)
                {
                    // The caller's dictionary is changed in place, because CustomSessionId is
                    // added or overwritten before sending.
                    parameters = parameters ?? new Dictionary<string, object>();
                    parameters["CustomSessionId"] = _sessionId;

                    Analytics.Client.Track(AnonymousId, action.GetActionFriendlyName(), parameters, _options);
                }
            }
            catch
            {

            }
        }

        #region Actions

        /// <summary>
        /// Each helper below goes through TrackAction and shares its gating and session tagging.
        /// Booleans are sent as the strings True and False, and enums as their label, friendly name
        /// or member name.
        /// </summary>
        public static void TrackSynchro(bool single, bool success)
        {
            TrackAction(TrackingAction.Synchronization, new Dictionary<string, object>
            {
                { "Type", single ? "Single" : "Bulk" },
                { "Success", success ? "True" : "False" }
            });
        }

        public static void TrackReleaseNotes(bool fullyWatched, string version)
        {
            TrackAction(TrackingAction.ReleaseNotesRead, new Dictionary<string, object>
            {
                { "All notes seen", fullyWatched ? "True" : "False" },
                { "Version", version }
            });
        }

        public static void TrackCreationWizard(DefectCreationType type)
        {
            TrackAction(TrackingAction.DefectCreationWizard, new Dictionary<string, object>
            {
                { "Action", type.GetTypeLabel() }
            });
        }

        public static void TrackAddDefectAttachment(AttachmentType type)
        {
            TrackAction(TrackingAction.AddDefectAttachment, new Dictionary<string, object>
            {
                { "Type", type.GetFriendlyName() }
            });
        }

        public static void TrackMoveDefect(DefectMoveType type)
        {
            TrackAction(TrackingAction.MoveDefect, new Dictionary<string, object>
            {
                { "Action", type.GetFriendlyName() }
            });
        }

        public static void TrackDefectReminder(bool singleReminder, bool success)
        {
            TrackAction(TrackingAction.Reminder, new Dictionary<string, object>
            {
                { "Type", singleReminder ? "Single" : "Bulk" },
                { "Success", success ? "True" : "False" }
            });
        }

        /// <summary>
        /// shapeType is sent through ToString, so the event value is the enum member name.
        /// </summary>
        public static void TrackAuditItemCreation(AuditElementCreationType type, AuditFormType shapeType)
        {
            TrackAction(TrackingAction.AuditItemCreation, new Dictionary<string, object>
            {
                { "Action", type.GetTypeLabel() },
                { "Type", shapeType.ToString() }
            });
        }

        public static void TrackAuditItemCopy(AuditFormType type)
        {
            TrackAction(TrackingAction.CopyAuditItem, new Dictionary<string, object>
            {
                { "Type", type.ToString() }
            });
        }

        public static void TrackAuditItemPaste(AuditFormType fromType, AuditFormType toType)
        {
            TrackAction(TrackingAction.PasteAuditItem, new Dictionary<string, object>
            {
                { "Copied item type", fromType.ToString() },
                { "Pasted item type", toType.ToString() }
            });
        }

        public static void TrackAddAuditItemAttachment(AttachmentType type)
        {
            TrackAction(TrackingAction.AddAuditItemAttachment, new Dictionary<string, object>
            {
                { "Type", type.GetFriendlyName() }
            });
        }

        public static void TrackMoveAuditItem(AuditItemMoveType type)
        {
            TrackAction(TrackingAction.MoveAuditItem, new Dictionary<string, object>
            {
                { "Action", type.GetFriendlyName() }
            });
        }

        #endregion
    }
}
