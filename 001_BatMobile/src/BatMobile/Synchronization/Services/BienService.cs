/*
 * Addresses a Bien's attachments under /chantierservices/ using its part root id and its own id,
 * leaving {0} for the attachment id.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services
{
    public class BienService : IllustratedDocumentBaseService
    {
        protected override string AttachmentRelativeUrl => UrlBuilder.Combine("/chantierservices/", Part.IdRoot, "/biens/", _document.Id, "attachment", "{0}");

        public BienService(BienModel bien) : base(bien)
        {

        }

        /// <summary>
        /// Views the wrapped document as a PartBaseModel so the attachment URL can read IdRoot.
        /// </summary>
        public PartBaseModel Part => _document as PartBaseModel;
    }
}
