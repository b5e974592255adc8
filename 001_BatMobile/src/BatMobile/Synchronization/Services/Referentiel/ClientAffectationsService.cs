/*
 * Synchronizes ClientAffectations documents from a gpaservices path. Because T is the concrete
 * type, the base class calls the typed GetAllAsync<ClientAffectations> both when fetching changes
 * and when listing ids to purge.
 */
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Utils;
using BatMobile.Site.Obvobex.ClientsAffectations;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class ClientAffectationsService : ReferentielServiceBase<ClientAffectations>
    {
        protected override string RelativeUrl
        {
            get
            {
                // This path is not under /referentielservices/, and the full path is also the
                // sequence key.
                return UrlBuilder.Combine("/gpaservices/", "/client/", "affectations", "standard");
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                return typeof(ClientAffectations).AsEnumerable();
            }
        }
    }
}
