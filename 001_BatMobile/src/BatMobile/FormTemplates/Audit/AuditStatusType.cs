/*
 * Whether an audit form has no status or several statuses.
 */
namespace BatMobile.FormTemplates.Audit
{
    public enum AuditStatusType
    {
        NoStatus,
        MultiStatus
    }
}
