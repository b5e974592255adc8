/*
 * Creates a client account at the gpaservices users client endpoint. It posts a DTO through the
 * inherited create path, which appends "create" to RelativeUrl.
 */
using System.Threading.Tasks;
using BatMobile.Site.Clients;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SDK.Utils;
using Newtonsoft.Json.Linq;


namespace BatMobile.Synchronization.Services
{
    public class ObvobexClientService : ElementsServiceBase
    {
        protected override string RelativeUrl => UrlBuilder.Combine(new[] { "/gpaservices/", "users", "/client/" });

        /// <summary>
        /// Maps Prenom to firstname and Nom to lastname, copies Email, and sends Application as an
        /// empty value.
        /// </summary>
        private JObject GetDtoFromClient(ClientBase client) => new JObject
                {
                    { "firstname", client.Prenom },
                    { "lastname", client.Nom },
                    { "email", client.Email },
                    { "Application", "" }
                };

        public async Task<StandardResponse> CreateClientAsync(ClientBase client)
        {
            return await CreateAsync<StandardResponse>(GetDtoFromClient(client));
        }
    }
}
