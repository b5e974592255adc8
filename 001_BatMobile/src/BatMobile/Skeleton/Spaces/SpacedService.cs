/*
 * Base for services bound to one space. Each request gets a target-db query parameter naming that
 * space. Each handled call is routed through SpaceAccessForbiddenChecker, so a forbidden space
 * surfaces as SpaceAccessForbiddenException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Synchronization.Services;

namespace BatMobile.Skeleton.Spaces
{
    public abstract class SpacedService : ServiceBase
    {
        protected virtual string? SpaceId { get; set; }

        public SpacedService(string? spaceSourceId = null, IClientConfig? clientConfig = null) : base(clientConfig)
        {
            // With no id given, the current session space's SourceId is read once, here at
            // construction.
            SpaceId = spaceSourceId ?? ApplicationServices.Session.Space.SourceId;
        }

        protected override List<KeyValuePair<string, string>> GetGlobalQueryParameters()
        {
            var parameters = base.GetGlobalQueryParameters();

            // A null or blank SpaceId adds no parameter.
            if (!string.IsNullOrWhiteSpace(SpaceId))
            {
                parameters.Add(WSConsts.GetQueryParam("target-db", SpaceId!));
            }

            return parameters!;
        }
        
        protected override async Task<T> HandleServiceAsync<T>(Func<Task<T>> serviceTask)
        {
            // The base handling runs inside the checker, so errors it lets through are still
            // inspected for the forbidden case.
            return await SpaceAccessForbiddenChecker.CheckServiceSpaceAccessForbiddenAsync(async () =>
            {
                return await base.HandleServiceAsync(serviceTask);
            });
        }
    }
}
