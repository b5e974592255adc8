using BatMobile.SDK.Utils;

namespace BatMobile.CouchDB.Attachments
{
    /// <summary>
    /// One attachment on a CouchDB document, identified by its file name.
    /// </summary>
    public interface IAttachment : ICloneable<IAttachment>
    {
        /// <summary>
        /// Name of the attachment
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// MIME content type of the attachment
        /// </summary>
        string ContentType { get; set; }
    }
}
