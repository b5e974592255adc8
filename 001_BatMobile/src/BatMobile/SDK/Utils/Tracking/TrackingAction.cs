/*
 * Names the user actions that can be tracked, such as favorites, QR code reads, synchronization,
 * edits to defects and audit items, comments, appointments and documents. No member has an
 * explicit value, so each number follows its position from zero, and inserting a member shifts the
 * numbers of every later one.
 */
namespace BatMobile.SDK.Utils.Tracking
{
    public enum TrackingAction
    {
        AddFavorite,
        RemoveFavorite,
        QRCodeRead,
        Synchronization,
        ProfileUpdate,
        DashboardFilter,
        DefectsListFilter,
        DefectCreationWizard,
        UpdateDefect,
        DeleteDefect,
        DeleteAppointment,
        CreateNextDefect,
        MoveDefect,
        CopyDefect,
        PasteDefect,
        Reminder,
        AddDefectAttachment,
        AddComment,
        AddAppointment,
        ModifyComment,
        ModifyAppointment,
        OpenDoc,
        ClearLocalData,
        ReleaseNotesRead,
        AuditItemCreation,
        UpdateAuditItem,
        DeleteAuditItem,
        MoveAuditItem,
        CopyAuditItem,
        PasteAuditItem,
        AddAuditItemAttachment
    }
}
