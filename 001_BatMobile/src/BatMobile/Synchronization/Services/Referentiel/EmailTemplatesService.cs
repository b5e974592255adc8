/*
 * Mirrors the referentiel "emailtemplates" collection into local EmailTemplate documents. It saves
 * the changes since the stored sequence, then deletes the local templates the server no longer
 * returns.
 */
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Utils;
using BatMobile.SDK.Utils.Email;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class EmailTemplatesService : ReferentielServiceBase<ICouchDBDocument>
    {
        static readonly string EMAILTEMPLATES = "emailtemplates";

        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, EMAILTEMPLATES);
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                // EmailTemplate is the only type checked during the purge.
                return typeof(EmailTemplate).AsEnumerable();
            }
        }
    }
}
