/*
 * Reads affectations from the v2 affectations path under chantierservices. It returns a dictionary
 * of string keys to AffectationModel values, using the GET inherited from its spaced-service base.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Site.Affectations;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Users;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class AffectationsService : SpacedService
    {
        protected override string RelativeUrl => UrlBuilder.Combine("/chantierservices/", "v2", "affectations");

        public async Task<Dictionary<string, AffectationModel>> GetAffectationsAsync()
        {
            return await GetAsync<Dictionary<string, AffectationModel>>();
        }
    }
}
