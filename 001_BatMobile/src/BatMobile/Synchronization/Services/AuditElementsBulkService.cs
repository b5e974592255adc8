/*
 * Sends many audit elements to the site's auditelements/updatemany endpoint in a single PUT and
 * returns the BulkResponse. Each element is serialized as it would be for a commit and is tagged
 * with its type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Skeleton.Model;

using Newtonsoft.Json.Linq;
using BatMobile.Utils;
using BatMobile.SDK.Utils;
using BatMobile.CouchDB.Document;

namespace BatMobile.Synchronization.Services
{
    public class AuditElementsBulkService : SiteServiceBase
    {
        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, "/auditelements/", "updatemany");

        public AuditElementsBulkService(string siteId) : base(siteId)
        {

        }

        public async Task<BulkResponse> UpdateManyAuditElementsAsync(IEnumerable<AuditElementBase> auditElements)
        {
            // Select is lazy, so the objects are built only when new JArray enumerates them below.
            var jObjects = auditElements.Select(obj => {
                var jo = ICouchDbDocumentExtension.SerializeDocumentForCommit(obj);
                // $type goes first in each object. It falls back to the CLR class name when
                // GetSerialTypeName returns null.
                jo.AddFirst(new JProperty("$type", obj.GetSerialTypeName() ?? obj.GetType().Name));
                // Elements flagged ToRemove are sent with _deleted set to true inside the same
                // docs array, in the CouchDB bulk-docs shape, rather than through a separate
                // delete call.
                if (obj.ActionFlag == ActionFlag.ToRemove)
                    jo.Add("_deleted", true);
                return jo;
            });

            var body = new JObject()
            {
                {"docs", new JArray(jObjects) }
            };

            return await PutAsync<BulkResponse>(body).NoSync();
        }

    }
}
