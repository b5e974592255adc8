/*
 * Mirrors the referentiel "reportoptions/siteminutes" collection into local
 * SiteMinuteReportOptionsTemplate documents. It saves the changes since the stored sequence and
 * purges the templates the server drops.
 */
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Utils;
using BatMobile.Site.CompteRendu.Export;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class SiteMinuteOptionsTemplatesService : ReferentielServiceBase<ICouchDBDocument>
    {
        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, "reportoptions", "siteminutes");
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                // Only this type is compared against the server's id list during the purge.
                return typeof(SiteMinuteReportOptionsTemplate).AsEnumerable();
            }
        }
    }
}
