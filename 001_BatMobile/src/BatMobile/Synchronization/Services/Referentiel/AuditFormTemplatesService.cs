/*
 * Keeps local AuditFormTemplate documents in step with the server collection at
 * formtemplates/auditformtemplates under the referentiel path. It uses the base class's
 * incremental fetch, bulk save and purge.
 */
using BatMobile.CouchDB.Document;
using BatMobile.FormTemplates.Audit;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class AuditFormTemplatesService : ReferentielServiceBase<ICouchDBDocument>
    {
        static readonly string AUDIT_FORMTEMPLATES = "auditformtemplates";

        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, "formtemplates", AUDIT_FORMTEMPLATES);
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                // Local AuditFormTemplate ids missing from the server list are deleted on each
                // sync.
                return typeof(AuditFormTemplate).AsEnumerable();
            }
        }
    }
}
