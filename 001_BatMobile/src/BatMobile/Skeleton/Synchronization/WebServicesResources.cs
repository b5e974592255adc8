namespace BatMobile.Skeleton.Synchronization
{
    /// <summary>
    /// All members are const, so their values are copied into calling assemblies at build time;
    /// changing one requires rebuilding every caller.
    /// </summary>
    public static class WebServicesResources
    {
        // Model

        public const string IdProperty = "_id";

        /// <summary>
        /// CouchDB reserved fields keep their leading underscore, as do _attachments and _deleted
        /// below.
        /// </summary>
        public const string RevProperty = "_rev";

        public const string ActionFlagProperty = "action_flag";

        /// <summary>
        /// Same key as the JsonProperty on IIllustrated.AttachmentsDto; change both together.
        /// </summary>
        public const string AttachmentsProperty = "_attachments";

        /// <summary>
        /// Matches the JsonProperty name on IIllustrated.FilesDto.
        /// </summary>
        public const string FilesProperty = "files";

        /// <summary>
        /// CouchDB marks a deleted document by setting this field to true.
        /// </summary>
        public const string DeletedProperty = "_deleted";

        public const string PasswordProperty = "password";

        public const string NameProperty = "name";

        /// <summary>
        /// The document id (key) in bulk docs responses.
        /// </summary>
        public const string IdResponseProperty = "id";

        /// <summary>
        /// The document in a lightweigth revision tree.
        /// </summary>
        public const string DocResponseProperty = "doc";

        /// <summary>
        /// Errors module
        /// </summary>
        public const string ErrorResponseProperty = "error";

        public const string ReasonResponseProperty = "reason";

        public const string ValueResponseProperty = "value";

        /// <summary>
        /// Responses use rev and id without underscore, unlike _rev and _id in stored documents.
        /// </summary>
        public const string RevResponseProperty = "rev";

        public const string MessageResponseProperty = "message";

        public const string StatusResponseProperty = "status";

        /// <summary>
        /// Documents batches module
        /// </summary>
        public const string RowsResponseProperty = "rows";

        /// <summary>
        /// Changes response module
        /// results property
        /// </summary>
        public const string ResultsResponseProperty = "results";

        /// <summary>
        /// Document id in a row.
        /// </summary>
        public const string KeyResponseProperty = "key";

        /// <summary>
        /// The sequence number of a change result.
        /// </summary>
        public const string SeqResponseProperty = "seq";

        /// <summary>
        /// Revisions diff results revisions root property.
        /// </summary>
        public const string ResponsesResponseProperty = "responses";

        /// <summary>
        /// The list of missing revisions by documents
        /// </summary>
        public const string InfosResponseProperty = "infos";

        public const string ContentTypeProperty = "content_type";

        /// <summary>
        /// Distinct from rev and _rev; three revision keys coexist, each for its own payload.
        /// </summary>
        public const string RevisionProperty = "revision";

        /// <summary>
        /// The attachment stubs in a lightweight document
        /// </summary>
        public const string AttachmentStubsProperty = "attachments";

        /// <summary>
        /// The revision position of an attachment in a lightweight document.
        /// </summary>
        public const string StubRevPosProperty = "revpos";

        /// <summary>
        /// The md5 digest of an attachment in a lightweight document.
        /// </summary>
        public const string StubDigestProperty = "digest";

        /// <summary>
        /// The data length of an attachment in a lightweight document.
        /// </summary>
        public const string StubLengthProperty = "length";

        /// <summary>
        /// The property of an attachment set to true to indicate it has
        /// no body content (attachment meta).
        /// </summary>
        public const string StubProperty = "stub";

        public const string AttachmentPathPropertyV1 = "v1";
        public const string AttachmentPathProperty = "path";

        // Parameters

        public const string AttachmentIdParameter = "attachmentid";

        public const string IncludeDocParameter = "includedoc";

        public const string FromSeqParameter = "fromseq";

        public const string ToSeqParameter = "toseq";

        public const string LimitParameter = "limit";

        public const string VersionParameter = "version";

        public const string TagParameter = "tag";

        /// <summary>
        /// Hyphenated, unlike the other parameter names, which run together or use camelCase; each
        /// must match the server's spelling.
        /// </summary>
        public const string TargetDBParameter = "target-db";

        public const string RefreshTokenParameter = "refreshToken";

        public const string SpaceIdParameter = "spaceId";

        public const string ClientParameter = "client";

        /// <summary>
        /// Parameter key despite lacking the Parameter suffix used by its neighbours.
        /// </summary>
        public const string JobId = "jobId";

        // Default values

        public const int FromSeqDefaultValue = 0;

        /// <summary>
        /// Undefined parameter to get all results.
        /// </summary>
        public const int LimitDefaultValue = -1;

        /// <summary>
        /// Key for the document array in a request body.
        /// </summary>
        public const string DocsRequestProperty = "docs";

        /// <summary>
        /// app-web prefixes the next two targets, so compare whole strings; StartsWith would match
        /// all three.
        /// </summary>
        public const string AldetixWebTarget = "app-web";

        public const string NotesLibresTarget = "app-web-notes-libres";

        public const string LicensesTarget = "app-web-licences";

        // Error labels

        /// <summary>
        /// The thrown exception when a document is not found in local or stored devices.
        /// </summary>
        public const string DocumentNotFoundError = "document_not_found";

        /// <summary>
        /// Error label spellings mix snake_case, camelCase and hyphens, so each must be kept
        /// verbatim.
        /// </summary>
        public const string DatabaseAccessForbidden = "db_access_forbidden";

        public const string DuplicateUserMail = "duplicate_user_mail";

        public const string UserAccountNotFullySetup = "account_not_fully_setup";

        public const string UserAccountTemporarilyDisabled = "account_temporarily_disabled";

        /// <summary>
        /// Password management (see constant PASSWORD_PROPERTY as {@value WebServicesResources#PASSWORD_PROPERTY}):
        /// the value chose for the account access password is blacklisted
        /// </summary>
        public const string InvalidPasswordBlacklisted = "invalidPasswordBlacklistedMessage";

        /// <summary>
        /// Version is a constant in requests headers to pass the
        /// client version.
        /// Version Too Old error : the client version is too old to
        /// be accepted by the server.
        /// </summary>
        public const string VersionTooOld = "version_too_old";

        /// <summary>
        /// Version is a constant in requests headers to pass the
        /// client version.
        /// Version Too Recent error : the client version is too recent
        /// to be accepted by the server.
        /// </summary>
        public const string VersionTooRecent = "version_too_recent";

        public const string StatusError = "status_error";

        /// <summary>
        /// Hyphenated, unlike the snake_case labels around it.
        /// </summary>
        public const string PersonNameInvalidCharacters = "error-person-name-invalid-character";

        public const string NoJobCreated = "no_job_created";
    }
}
