/*
 * Reads final client users from the abstract users path plus clients, so the full path is users
 * v2, abstractusers, clients. Results are ClientFinalDto items.
 */
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Skeleton.Users;
using BatMobile.SkeletonImpl.Users.Edition;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Users
{
    public class ClientFinalUsersService : AbstractUsersService
    {
        private static readonly string CLIENTS = "clients";

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, CLIENTS);

        public ClientFinalUsersService(string spaceSourceId) : base(spaceSourceId)
        {
        }

        /// <summary>
        /// Uses the inherited GET with no explicit path, so the combined RelativeUrl above applies.
        /// </summary>
        public async Task<IEnumerable<ClientFinalDto>> GetClientFinalUsersAsync() =>
            await GetAsync<IEnumerable<ClientFinalDto>>();
    }
}
