/*
 * Serves as the base for licence endpoints of the licenses microservice, authenticated with the
 * default microservices OAuth2 client config. RetrieveLicensesAsync downloads every organization
 * licence record of type T, saves or updates them in bulk through the import path, and returns
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Save;
using BatMobile.Synchronization.Services;

namespace BatMobile.Licenses
{
    public abstract class LicensesServiceBase<T> : ServiceBase where T : ISavable, IOrganizationLicensesDto
    {
        protected override string RelativeUrl => "microservice-licenses";
        protected static readonly string MYLICENSES = "mylicenses";

        protected LicensesServiceBase() : base(new DefaultMicroServicesOAuth2ClientConfig())
        {
        }

        protected async Task<IEnumerable<T>> GetLicensesAsync()
        {
            return await GetAsync<IEnumerable<T>>();
        }
        
        public async Task<IEnumerable<T>> RetrieveLicensesAsync()
        {
            var licenses = await GetLicensesAsync();
            // Storing the records before returning them lets the helpers that read the local
            // database find them.
            await GenericSaver.SaveOrUpdateBulkForImport(licenses.Cast<ISavable>());
            return licenses;
        }
    }
}
