/*
 * Mirrors the referentiel "entreprises" collection into local EntrepriseModel documents using the
 * shared incremental fetch, bulk save and purge.
 */
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Utils;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class EntreprisesService : ReferentielServiceBase<ICouchDBDocument>
    {
        static readonly string ENTREPRISES = "entreprises";

        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, ENTREPRISES);
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                // Local EntrepriseModel ids absent from the server's list are deleted after each
                // sync.
                return typeof(EntrepriseModel).AsEnumerable();
            }
        }
    }
}
