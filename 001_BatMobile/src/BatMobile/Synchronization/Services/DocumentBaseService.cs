/*
 * Base service that sends one DocumentBase to its web service. The URL comes from the document,
 * prefixed by /chantierservices/ and the ancestor id when the document is an IAncestorChild.
 * PutDocumentAsync chooses between create and commit from the document's state.
 */
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SDK.Utils;
using MoreLinq.Extensions;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using BatMobile.CouchDB.Document;

namespace BatMobile.Synchronization.Services
{
    public class DocumentBaseService : ElementsServiceBase
    {
        protected readonly DocumentBase _document;
        protected override string RelativeUrl => UrlBuilder.Combine(_document is IAncestorChild ac ? UrlBuilder.Combine("/chantierservices/", ac.GetAncestorId()) : string.Empty, _document.GetWebServiceRelativeURI());
        /// <summary>
        /// Fills the {0} placeholder of the base item URL with the document id.
        /// </summary>
        protected override string ItemRelativeUrl => string.Format(base.ItemRelativeUrl, _document.Id);
        protected virtual string DeleteRelativeUrl => GetRealItemServiceUrl(_document.Id);

        public DocumentBaseService(DocumentBase document)
        {
            _document = document;
        }

        /// <summary>
        /// Virtual so that subclasses can change the body that PutDocumentAsync sends.
        /// </summary>
        protected virtual JObject SerializeDocumentForCommit() => _document.SerializeDocumentForCommit();

        public async Task DeleteDocumentAsync() => await DeleteAsync<StandardResponse>(DeleteRelativeUrl);

        public async Task<T> PutDocumentAsync<T>(bool forceUpdate = false)
        {
            var serializedDocument = SerializeDocumentForCommit();
            // A new document is created unless forceUpdate is true. In every other case it is
            // committed under its current Id.
            var result = (_document.IsNew() && !forceUpdate) ? await CreateAsync<T>(serializedDocument) : await CommitAsync<T>(_document.Id, serializedDocument);
            return result;
        }

    }
}
