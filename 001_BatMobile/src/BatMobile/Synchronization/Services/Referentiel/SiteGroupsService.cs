/*
 * Synchronizes SiteGroup documents from the sitegroupservices "all" endpoint using the shared
 * sequence fetch, bulk save and purge.
 */
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Utils;
using BatMobile.Structure.Models;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class SiteGroupsService : ReferentielServiceBase<ICouchDBDocument>
    {
        protected override string RelativeUrl
        {
            get
            {
                // This path does not use base.RelativeUrl, and it is the key of this service's
                // sequence.
                return UrlBuilder.Combine("sitegroupservices", "all");
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                return typeof(SiteGroup).AsEnumerable();
            }
        }
    }
}
