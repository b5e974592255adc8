/*
 * Extends the reserves export context with two callbacks, one for the current filters and one for
 * the sorted column id. Each getter invokes its delegate on every call, so an exporter sees the
 * values current when it asks, not the ones that existed when the context was built.
 */
using BatMobile.Export.Options;
using BatMobile.SDK.Controls.Filters;
using BatMobile.Site.Decoupage.Model;
using System;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Export
{
    public class FilteredExportContext : ReservesExportContext
    {
        private Func<IEnumerable<FilterViewModelBase>> _getFilters;
        private Func<string?> _getSortedColumnId;

        public FilteredExportContext ( ReserveAccessServiceBase accessService, SiteModel site, PartBaseModel container, 
            Func<IEnumerable<FilterViewModelBase>> getFilters, Func<string?> getSortedColumnId, 
            Func<Report, bool>? canExport = null )
        : base ( accessService, site, container, canExport )
        {
            _getFilters = getFilters;
            _getSortedColumnId = getSortedColumnId;
        }

        public IEnumerable<FilterViewModelBase> GetFilters ( ) => _getFilters ( );

        public string? GetSortedColumnId ( ) => _getSortedColumnId ( );
    }
}
