/*
 * Site-group counterpart of the referentiel reader. Both calls GET the v2 referentiel path under
 * sitegroupservices: one reads a dictionary of models keyed by string, the other a single model.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BatMobile.Skeleton.Spaces;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Users;
using Newtonsoft.Json.Linq;
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Structure.Models.Referentiel;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class ReferentielSiteGroupService : SpacedService
    {
        protected override string RelativeUrl => UrlBuilder.Combine("sitegroupservices", "v2", "referentiel");

        public async Task<Dictionary<string, ReferentielModel>> GetReferentielModelsAsync()
        {
            return await GetAsync<Dictionary<string, ReferentielModel>>();
        }

        /// <summary>
        /// Same request as above, read as one ReferentielModel.
        /// </summary>
        public async Task<ReferentielModel> GetSpaceReferentielAsync()
        {
            return await GetAsync<ReferentielModel>();
        }
    }
}
