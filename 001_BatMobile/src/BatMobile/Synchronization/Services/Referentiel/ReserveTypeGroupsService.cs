/*
 * Synchronizes ReserveTypeGroupModel documents from the referentiel "nonconformitetypes"
 * collection. Local groups whose ids the server drops are deleted after each sync.
 */
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Utils;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class ReserveTypeGroupsService : ReferentielServiceBase<ICouchDBDocument>
    {
        static readonly string NCTYPEGROUP = "nonconformitetypes";
        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, NCTYPEGROUP);
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                // ReserveTypeGroupModel is the only type purged against that collection.
                return typeof(ReserveTypeGroupModel).AsEnumerable();
            }
        }
    }
}
