/*
 * Pushes one plan's pending final-funds-call attachment changes to the server. Queued deletes go
 * out as a single DELETE. The newest queued file is then fetched through ResourceBringerService
 * and uploaded as a PDF. Download, attachment and upload URLs are all built from the site, plan
 * and plan-infos ids held by the instance. Change entries are removed from the shared
 * PlanInfosChanges list only after their request has been made, so a failure leaves them queued
 * for the next commit.
 */
using BatMobile.CouchDB.Connection;
using BatMobile.CouchDB.Exceptions;
using BatMobile.SDK.Utils;
using BatMobile.Resources;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Services;
using Newtonsoft.Json.Linq;
using SolbeRia.PCL.ResourceBringer;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace BatMobile.Synchronization.Services.PlanInfos
{
    public class AppelFondsFinalService : SitePlanInfosServiceBase, ISitePlanInfosService
    {
        static readonly string APPELFONDSFINAL = "appelfondsfinal";

        protected string _planInfosId;

        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, APPELFONDSFINAL);
            }
        }

        protected string RelativePutUrl
        {
            get
            {
                // Uploads go to this path, built from the site and plan ids, which is separate
                // from the RelativeUrl used for reading.
                return UrlBuilder.Combine("/chantierservices/", _siteId, "/plans/", _planId, APPELFONDSFINAL);
            }
        }

        protected string RelativeAttachementUrl
        {
            get
            {
                return UrlBuilder.Combine(RelativeUrl, "attachment");
            }
        }

        public AppelFondsFinalService(string siteId, string planId, string planInfosId) : base(siteId, planId)
        {
            _planInfosId = planInfosId;
        }

        public string GetAttachmentKey(string attachmentName)
        {
            // Cache key for a downloaded file: plan-infos id "p1" and name "f.pdf" give
            // "AppelFondsFinal_p1_f.pdf".
            return "AppelFondsFinal_" + _planInfosId + "_" + attachmentName;
        }

        public string GetAttachmentRelativeUrl(string attachmentName)
        {
            return UrlBuilder.Combine(RelativeAttachementUrl, attachmentName);
        }

        public async Task CommitDataArrayAsync(PlanInfosChanges planInfosChanges)
        {
            // Deletes run before uploads, so a batch holding a delete and then a new file still
            // ends with the file on the server.
            if (planInfosChanges.AppelFondsFinalChanges.Any(c => c.Value == HttpMethod.Delete))
            {
                await DeleteAsync<JObject>();
                planInfosChanges.AppelFondsFinalChanges.RemoveAll(c => c.Value == HttpMethod.Delete);
            }

            if (planInfosChanges.AppelFondsFinalChanges.Any(c => c.Value == HttpMethod.Put))
            {
                // Only the last queued file is uploaded, and every Put entry is dropped once it
                // has been sent.
                string fileName = planInfosChanges.AppelFondsFinalChanges.Last(c => c.Value == HttpMethod.Put).Key;
                var result = await ResourceBringerService.Instance.BringResourceFileAsync(GetAttachmentKey(fileName), GetAttachmentRelativeUrl(fileName), ResourceOutputFormat.ORIGINAL, BringResourceErrorHandling.Nothing);
                // If the file cannot be obtained, the Put entries stay queued and nothing is
                // uploaded.
                if (result.ResourceAvailable)
                {
                    List<KeyValuePair<string, string>> parameters = WSConsts.GetQueryParams(new KeyValuePair<string, string>[] { WSConsts.GetQueryParam("attachmentid", fileName) }).ToList();

                    try
                    {
                        await PutFileAsync<JObject>(result.ResourcePath, UrlBuilder.Combine(RelativePutUrl, fileName), "application/pdf", parameters);
                    }
                    catch (ApiException ae) when (ae.StatusCode == HttpStatusCode.Conflict)
                    {
                        //if there is succes then the local commit data has to be removed otherwise the next commitdata will force the get on the server
                        //even if the commit data has succeed
                        //at this time the only way to detect a success is the HttpStatusCode.Conflict
                    }

                    planInfosChanges.AppelFondsFinalChanges.RemoveAll(c => c.Value == HttpMethod.Put);
                }
            }
        }
    }
}
