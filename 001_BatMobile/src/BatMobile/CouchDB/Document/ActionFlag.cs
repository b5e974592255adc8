/*
 * Pending change that a document or attachment stub carries: none, update or removal.
 */
namespace BatMobile.CouchDB.Document
{
    public enum ActionFlag
    {
        None,
        ToUpdate,
        ToRemove,
    }
}
