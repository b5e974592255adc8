/*
 * Attachment service for a site infos document, with image URLs
 * /chantierservices/{IdRoot}/image/{0}. Document returns the stored document as SiteInfosModel, or
 * null if it is another type.
 */
using System.Net.Http;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Infos;

namespace BatMobile.Synchronization.Services
{
    public class SiteInfosService : IllustratedDocumentBaseService
    {
        protected override string AttachmentRelativeUrl =>
            UrlBuilder.Combine("/chantierservices/", Document.IdRoot, "image", "{0}");

        public new SiteInfosModel Document => _document as SiteInfosModel;

        public SiteInfosService(SiteInfosModel siteInfos) : base(siteInfos)
        {
        }
    }
}
