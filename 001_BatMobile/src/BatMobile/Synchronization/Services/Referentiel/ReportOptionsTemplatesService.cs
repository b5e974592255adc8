/*
 * Pulls the referentiel "reportoptions" collection into local ReportOptionsTemplateModel
 * documents. It then removes the local ones the server no longer returns.
 */
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Utils;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class ReportOptionsTemplatesService : ReferentielServiceBase<ICouchDBDocument>
    {
        protected override string RelativeUrl
        {
            get
            {
                // SiteMinuteOptionsTemplatesService extends this path with "siteminutes". Since
                // the URL is the sequence key, each service keeps its own sequence.
                return UrlBuilder.Combine(base.RelativeUrl, "reportoptions");
            }
        }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                return typeof(ReportOptionsTemplateModel).AsEnumerable();
            }
        }
    }
}
