/*
 * Mirrors the referentiel "contacts" collection into local Contact documents using the shared
 * sequence fetch, bulk save and purge.
 */
using BatMobile.CouchDB.Document;
using BatMobile.Referentiel.Contact;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class ContactsService : ReferentielServiceBase<ICouchDBDocument>
    {
        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, "contacts");
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                // Any local Contact whose id the server omits is deleted on every sync.
                return typeof(Contact).AsEnumerable();
            }
        }
    }
}
