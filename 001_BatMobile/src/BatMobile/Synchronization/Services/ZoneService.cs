/*
 * Attachment service for a zone, with URLs /chantierservices/{Part.IdRoot}/zones/{zone
 * id}/attachment/{0}. Part returns the stored document as PartBaseModel, or null if it is not one.
 */
using System.Net.Http;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Infos;

namespace BatMobile.Synchronization.Services
{
    public class ZoneService : IllustratedDocumentBaseService
    {
        protected override string AttachmentRelativeUrl =>
            UrlBuilder.Combine("/chantierservices/", Part.IdRoot, "zones", _document.Id, "attachment", "{0}");

        public new PartBaseModel Part => _document as PartBaseModel;

        public ZoneService(ZoneModel zone) : base(zone)
        {
        }
    }
}
