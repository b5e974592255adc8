/*
 * Fetches the application template of one space as an untyped JSON object through the
 * SpacedService base, from a fixed databaseservices URL built here.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Spaces;
using BatMobile.Site.Models;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services
{
    public class ApplicationTemplateService : SpacedService
    {
        private static readonly string APPLICATION_TEMPLATE = "applicationtemplate";

        /// <summary>
        /// Built from fixed segments only; it does not use the base RelativeUrl.
        /// </summary>
        protected override string RelativeUrl => UrlBuilder.Combine("/databaseservices", APPLICATION_TEMPLATE);

        /// <summary>
        /// Passes null as the second base argument, so only the space source id varies.
        /// </summary>
        public ApplicationTemplateService(string spaceSourceId) : base(spaceSourceId, null)
        {

        }

        public async Task<JObject> GetApplicationTemplateAsync() => await GetAsync<JObject>();

    }
}
