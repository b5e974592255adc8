/*
 * Commits many of a site's reserves in one request to the nonconformites updatemany endpoint and
 * returns a BulkResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Base;
using Newtonsoft.Json.Linq;
using BatMobile.Skeleton.Synchronization.Dto;
using Newtonsoft.Json;
using System.Net.Http;
using BatMobile.Skeleton.Model;
using BatMobile.SDK.Utils;
using BatMobile.CouchDB.Document;
using BatMobile.Utils;

namespace BatMobile.Synchronization.Services
{
    public class ReservesBulkService : SiteServiceBase
    {
        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, "/nonconformites/", "updatemany");

        public ReservesBulkService(string siteId) : base(siteId)
        {
        }

        public async Task<BulkResponse> UpdateManyReservesAsync(IEnumerable<ReserveModelBase> reserves)
        {
            var jObjects = reserves.Select(obj => {
                var json = obj.SerializeDocumentForCommit();
                // Prepends a $type property that holds the serial type name, falling back to the
                // runtime class name when that name is null.
                json.AddFirst(new JProperty("$type", obj.GetSerialTypeName() ?? obj.GetType().Name));

                // Reserves flagged ToRemove are still sent, with _deleted set to true.
                if (obj.ActionFlag == ActionFlag.ToRemove) {
                    json.Add("_deleted", true);
                }
                return json;
            });

            // The lazy Select runs when the JArray is built, which produces {"docs": [...]}.
            var body = new JObject
            {
                {  "docs", new JArray(jObjects) }
            };
            return await PostAsync<BulkResponse>(body).NoSync();
        }
    }
}
