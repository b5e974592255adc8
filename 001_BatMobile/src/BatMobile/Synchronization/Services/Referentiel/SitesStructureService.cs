/*
 * Fetches the sites structure with one GET on "structureservices" and returns it as
 * SitesStructure. Nothing is stored locally or tracked by sequence.
 */
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Spaces;
using BatMobile.Structure.Models;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class SitesStructureService : SpacedService
    {
        static readonly string STRUCTURE = "structureservices";

        protected override string RelativeUrl
        {
            get
            {
                return STRUCTURE;
            }
        }

        public async Task<SitesStructure> GetSitesStructureAsync()
        {
            // Each call makes a fresh request, and no result is cached.
            return await GetAsync<SitesStructure>();
        }
    }
}
