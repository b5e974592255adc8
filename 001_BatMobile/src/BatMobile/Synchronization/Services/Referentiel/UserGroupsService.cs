/*
 * Synchronizes UserGroup documents from the referentiel usergroups/standard collection using the
 * shared sequence fetch, bulk save and purge.
 */
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class UserGroupsService : ReferentielServiceBase<ICouchDBDocument>
    {
        static readonly string USERGROUPS = "usergroups";

        protected override string RelativeUrl
        {
            get
            {
                // Local UserGroup ids absent from this collection's full list are deleted after
                // each sync.
                return UrlBuilder.Combine(base.RelativeUrl, USERGROUPS, "standard");
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                return typeof(UserGroup).AsEnumerable();
            }
        }
    }
}
