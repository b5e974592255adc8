/*
 * Synchronizes ReserveFormTemplate documents from the referentiel form templates for reserves,
 * using the shared incremental fetch, bulk save and purge.
 */
using BatMobile.CouchDB.Document;
using BatMobile.FormTemplates;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class ReserveFormTemplatesService : ReferentielServiceBase<ICouchDBDocument>
    {
        static readonly string FORMTEMPLATES = "formtemplates";
        protected override string RelativeUrl
        {
            get
            {
                // Gives formtemplates/reserves under the referentiel path, and this string also
                // keys the stored sequence.
                return UrlBuilder.Combine(base.RelativeUrl, FORMTEMPLATES, "/reserves");
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                return typeof(ReserveFormTemplate).AsEnumerable();
            }
        }
    }
}
