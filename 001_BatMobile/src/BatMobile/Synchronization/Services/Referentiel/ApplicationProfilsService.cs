/*
 * Synchronizes ApplicationProfil documents through the shared referentiel sync: an incremental
 * fetch by sequence, a bulk save, then a purge of the profile ids the server no longer lists.
 */
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Utils;
using BatMobile.SkeletonImpl.Users;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class ApplicationProfilsService : ReferentielServiceBase<ICouchDBDocument>
    {
        static readonly string PROFILS = "profils";

        protected override string RelativeUrl
        {
            get
            {
                // Built from fixed segments only, without base.RelativeUrl. The same string is the
                // key of this service's stored sequence.
                return UrlBuilder.Combine("/1.25/", "/referentielservices/", PROFILS);
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                return typeof(ApplicationProfil).AsEnumerable();
            }
        }
    }
}
