using BatMobile.SDK.Utils;
using System.Collections.Generic;

namespace BatMobile.CouchDB.Attachments
{
    /// <summary>
    /// The set of attachments on one document, holding local copies and stubs for attachments that
    /// live only on the server.
    /// </summary>
    public interface IAttachments : ICloneable<IAttachments>
    {
        /// <summary>
        /// Number of attachments (combining normal and the stubs)
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Returns all local copies of attachments, not the stubs
        /// </summary>
        /// <returns></returns>
        IDictionary<string, IAttachment> GetAll();

        /// <summary>
        /// Checks whether the named attachment exists on the document (either as a stub or actual copy)
        /// </summary>
        /// <param name="fileName"></param>
        bool Any(string fileName);

        /// <summary>
        /// Adds an attachment which exists on the remote server by creating a stub with the named file. Note that
        /// the existence and correctness of the file is not checked on this call as the attachment is on the server.
        /// If the import parameter is true, contents will be updated even if not changed
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="import"></param>
        void AddStub(string fileName, bool import = false);

        /// <summary>
        /// Adds a named attachment with an explicit stub, attachment is currently persisted on the remote server
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="stub"></param>
        void AddStub(string fileName, IAttachment stub);

        /// <summary>
        /// Removes the named attachment from the document entirely, including from the remote server
        /// </summary>
        /// <param name="filename"></param>
        void RemoveOrMarkStub(string filename);

        /// <summary>
        /// Removes the named attachment stub from the document, without asserting any change to the remote server.
        /// This is dangerous, as the next change the document is uploaded, the changes to the attachments will not
        /// be persisted
        /// </summary>
        /// <param name="filename"></param>
        void RemoveStub(string filename);
    }
}
