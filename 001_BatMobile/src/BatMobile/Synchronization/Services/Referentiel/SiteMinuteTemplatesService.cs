/*
 * Synchronizes the referentiel "minutetemplates" list into local SiteMinuteTemplate documents and
 * purges the local templates the server drops.
 */
using BatMobile.CouchDB.Document;
using BatMobile.SDK.Utils;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.Skeleton.Utils;
using System;
using System.Collections.Generic;

namespace BatMobile.Synchronization.Services.Referentiel
{
    public class SiteMinuteTemplatesService : ReferentielServiceBase<ICouchDBDocument>
    {
        protected override string RelativeUrl
        {
            get
            {
                return UrlBuilder.Combine(base.RelativeUrl, "minutetemplates");
            }
        }

        /// <summary>
        /// Turns off sequence tracking: every sync passes sequence 0, and no sequence is stored for
        /// this URL.
        /// </summary>
        protected override bool NeedFromSequence { get { return false; } }

        protected override IEnumerable<Type> AssociatedTypes
        {
            get
            {
                return typeof(SiteMinuteTemplate).AsEnumerable();
            }
        }
    }
}
