/*
 * Adds or removes composition templates of an audit form on one site. It sends the element map as
 * a JSON body to the auditcomposition path under the site's base URL and returns the resulting
 * AuditFormTemplateSettings.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Audit.FormTemplates.Composition;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Synchronization.Services
{
    public class AuditCompositionService : SiteServiceBase
    {
        private static readonly string AUDIT_COMPOSITION = "auditcomposition";

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, AUDIT_COMPOSITION);

        public AuditCompositionService(string siteId) : base(siteId)
        {

        }

        /// <summary>
        /// JObject.FromObject turns each key into a property that holds its list as an array, for
        /// example {"k": ["a", "b"]}; removal uses the same shape.
        /// </summary>
        public async Task<AuditFormTemplateSettings> AddCompositionTemplatesAsync(Dictionary<string, List<string>> addedElements) => await AddAsync<AuditFormTemplateSettings>(JObject.FromObject(addedElements));

        public async Task<AuditFormTemplateSettings> RemoveCompositionTemplatesAsync(Dictionary<string, List<string>> removedElements) => await RemoveAsync<AuditFormTemplateSettings>(JObject.FromObject(removedElements));

    }
}
