/*
 * Translates tracking actions into readable names through a fixed lookup table built once, when
 * the class is first used. The table groups actions by area: favorites, QR codes and
 * synchronization, dashboard and defect filtering, defect and appointment editing, comments,
 * documentation and local data, and audit items. GetActionFriendlyName is the only access path.
 * The dictionary is private and its field cannot be reassigned, so names change only by editing
 * the initializer. Each key must appear once, because a duplicate key in a collection initializer
 * throws during type initialization.
 */
using System.Collections.Generic;

namespace BatMobile.SDK.Utils.Tracking
{
    /// <summary>
    ///     Extension class for <see cref="TrackingAction"/>.
    /// </summary>
    public static class TrackingActionExtension
    {
        /// <summary>
        ///     Dictionary context between tracking action and the associated friendly name.
        /// </summary>
        private static readonly Dictionary<TrackingAction, string> ActionsNames = new Dictionary<TrackingAction, string>
        {
            {
                TrackingAction.AddFavorite, "Add favorite site"
            },
            {
                TrackingAction.RemoveFavorite, "Remove favorite site"
            },
            {
                TrackingAction.QRCodeRead, "QR code read"
            },
            {
                TrackingAction.Synchronization, "Synchronization"
            },
            {
                TrackingAction.ProfileUpdate, "Update profile"
            },

            {
                TrackingAction.DashboardFilter, "Filter dashboard"
            },
            {
                TrackingAction.DefectsListFilter, "Filter defects list"
            },
            {
                TrackingAction.DefectCreationWizard, "Open defect creation wizard"
            },
            {
                TrackingAction.UpdateDefect, "Update defect"
            },
            {
                TrackingAction.DeleteDefect, "Delete defect"
            },
            {
                TrackingAction.DeleteAppointment, "Delete appointment"
            },
            {
                TrackingAction.CreateNextDefect, "Create next defect"
            },
            {
                TrackingAction.MoveDefect, "Modify defect position"
            },
            {
                TrackingAction.CopyDefect, "Copy defect"
            },
            {
                TrackingAction.PasteDefect, "Paste defect"
            },
            {
                TrackingAction.Reminder, "Send reminder"
            },
            {
                TrackingAction.AddDefectAttachment, "Add defect attachment"
            },
            {
                TrackingAction.AddComment, "Add new comment"
            },
            {
                TrackingAction.AddAppointment, "Add new appointment"
            },
            {
                TrackingAction.ModifyComment, "Modify comment"
            },
            {
                TrackingAction.ModifyAppointment, "Modify appointment"
            },

            {
                TrackingAction.OpenDoc, "Open documentation"
            },

            { TrackingAction.ClearLocalData, "Clear local data" },
            { TrackingAction.ReleaseNotesRead, "Release notes read" },

            {
                TrackingAction.AuditItemCreation, "Create new audit item"
            },
            {
                TrackingAction.UpdateAuditItem, "Update audit item"
            },
            {
                TrackingAction.DeleteAuditItem, "Delete audit item"
            },
            {
                TrackingAction.MoveAuditItem, "Modify audit item position"
            },
            {
                TrackingAction.CopyAuditItem, "Copy audit item"
            },
            {
                TrackingAction.PasteAuditItem, "Paste audit item"
            },
            {
                TrackingAction.AddAuditItemAttachment, "Add audit item attachment"
            }
        };

        /// <summary>
        ///     Returns action friendly name.
        /// </summary>
        /// <param name="action">Action.</param>
        /// <returns>The friendly name.</returns>
        public static string GetActionFriendlyName(this TrackingAction action)
        {
            // TryGetValue avoids a KeyNotFoundException. CopyDefect returns "Copy defect", while
            // any action without an entry returns an empty string, so callers cannot tell an
            // unnamed action from one named with empty text.
            return ActionsNames.TryGetValue(action, out string friendlyName) ? friendlyName : string.Empty;
        }
    }
}
