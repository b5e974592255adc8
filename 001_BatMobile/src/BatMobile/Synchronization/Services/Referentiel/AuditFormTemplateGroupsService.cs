/*
 * Keeps local AuditFormTemplateGroup documents in step with the server collection at
 * formtemplates/auditformtemplategroups under the referentiel path. It uses the base class's
 * sequence-based fetch, bulk save and purge.
 */
using BatMobile.CouchDB.Document;
using BatMobile.FormTemplates.Audit;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class AuditFormTemplateGroupsService : ReferentielServiceBase<ICouchDBDocument>
    {
        static readonly string AUDIT_FORMTEMPLATEGROUPS = "auditformtemplategroups";

        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, "formtemplates", AUDIT_FORMTEMPLATEGROUPS);
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                // Only this type is purged, against the ids the collection returns.
                return typeof(AuditFormTemplateGroup).AsEnumerable();
            }
        }
    }
}
