/*
 * Holds what an audit-element export needs: the access service, the site and a container id, with
 * an optional predicate on Report handed to the base export context. The filtered variant keeps
 * two delegates and calls them only when GetFilters or GetSortedColumnId is asked, so each call
 * returns the filters and sort column as they are at that moment, not as they were at
 * construction.
 */
using System;
using System.Collections.Generic;

using BatMobile.Export;
using BatMobile.Export.Options;

namespace BatMobile.Site.Audit.Elements
{
    using global::Humanizer;
    using BatMobile.SDK.Controls.Filters;
    using BatMobile.Skeleton;

    public class AuditElementsExportContext : ExportContextBase
    {
        public AuditAccessService AccessService { get; set; }
        public SiteModel Site { get; set; }
        public string ContainerId { get; set; }

        /// <summary>
        /// canExport defaults to null and is passed unchanged to ExportContextBase, which decides
        /// what a missing predicate means.
        /// </summary>
        public AuditElementsExportContext(
            AuditAccessService accessService,
            SiteModel site,
            string containerId,
            Func<Report, bool> canExport = null)
            : base(canExport)
        {
            this.AccessService = accessService;
            this.Site = site;
            this.ContainerId = containerId;
        }
    }

    public class FilteredAuditElementsExportContext : AuditElementsExportContext
    {
        private Func<IEnumerable<FilterViewModelBase>> _getFilters;
        private Func<string> _getSortedColumnId;

        public FilteredAuditElementsExportContext(
            AuditAccessService accessService,
            SiteModel site,
            string containerId,
            Func<IEnumerable<FilterViewModelBase>> getFilters,
            Func<string> getSortedColumnId,
            Func<Report, bool> canExport = null)
            : base(accessService, site, containerId, canExport)
        {
            this._getFilters = getFilters;
            this._getSortedColumnId = getSortedColumnId;
        }

        /// <summary>
        /// Runs the stored delegate on every call with no null check; a null getFilters given to
        /// the constructor only fails here.
        /// </summary>
        public IEnumerable<FilterViewModelBase> GetFilters()
        {
            return this._getFilters();
        }
        public string GetSortedColumnId()
        {
            return this._getSortedColumnId();
        }
    }
}
