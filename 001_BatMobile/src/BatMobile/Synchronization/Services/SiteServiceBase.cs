/*
 * Base for per-site services. The site id given at construction becomes the segment after
 * /chantierservices/, and subclasses append their own segments.
 */
using BatMobile.Site.Infos;
using BatMobile.Skeleton.Spaces;
using BatMobile.SDK.Utils;
using BatMobile.Site.Decoupage.Model;
using System.Net.Http;

namespace BatMobile.Synchronization.Services
{
    public abstract class SiteServiceBase : ElementsServiceBase
    {
        protected string _siteId;

        protected override string RelativeUrl =>
            UrlBuilder.Combine("/chantierservices/", _siteId);

        public SiteServiceBase(string siteId)
        {
            _siteId = siteId;
        }
    }
}
