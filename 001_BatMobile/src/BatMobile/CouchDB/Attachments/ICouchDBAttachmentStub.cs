using BatMobile.CouchDB.Document;

namespace BatMobile.CouchDB.Attachments
{
    /// <summary>
    /// Attachment metadata as CouchDB reports it, used when the content itself may not be held
    /// locally.
    /// </summary>
    public interface ICouchDBAttachmentStub : IAttachment
    {
        /// <summary>
        /// Revision position when the attachment was added
        /// </summary>
        int RevPos { get; set; }

        /// <summary>
        /// Cryptographic hash of the Base64 encoded contents
        /// </summary>
        string Digest { get; set; }

        /// <summary>
        /// Length in bytes of the content as it appears inside the database file
        /// </summary>
        int Length { get; set; }

        /// <summary>
        /// True if the content is missing from the copy of the database (if it was not requested due to previous replication)
        /// </summary>
        bool Stub { get; set; }

        /// <summary>
        /// Pending change for this attachment, to be applied at the next upload.
        /// </summary>
        ActionFlag ActionFlag { get; set; }
    }
}
