/*
 * Orders the report inbox by name, by context or by date.
 */
namespace BatMobile.Export.Inbox
{
    public enum ReportsInboxSort
    {
        Name,
        Context,
        Date
    }
}
