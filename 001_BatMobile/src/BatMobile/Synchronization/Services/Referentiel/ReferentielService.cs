/*
 * Reads the referentiel from the v2 path under referentielservices, as a keyed dictionary, a
 * single model or raw document rows.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BatMobile.Skeleton.Spaces;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Users;
using Newtonsoft.Json.Linq;
using System.Threading;
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Structure.Models.Referentiel;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class ReferentielService : ElementsServiceBase
    {
        protected override string RelativeUrl => UrlBuilder.Combine("/referentielservices/", "v2", "referentiel");

        public async Task<Dictionary<string, ReferentielModel>> GetReferentielModelsAsync()
        {
            return await GetAsync<Dictionary<string, ReferentielModel>>();
        }

        /// <summary>
        /// Same URL as the dictionary call; only the type the response is read into differs.
        /// </summary>
        public async Task<ReferentielModel> GetSpaceReferentielAsync()
        {
            return await GetAsync<ReferentielModel>();
        }

        /// <summary>
        /// Forwards all arguments unchanged to GetAllAsync of ElementsServiceBase. By default it
        /// starts at sequence 0 with no chunking.
        /// </summary>
        public async Task<Rows> GetDocumentsAsync(bool includeDoc = true, int fromSequence = 0, bool shouldChunk = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await base.GetAllAsync(includeDoc, fromSequence, shouldChunk, cancellationToken);
        }
    }
}
