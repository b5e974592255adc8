/*
 * Stores an optional report predicate for derived export contexts, which
 * CanExportWithAdditionalConditions then evaluates.
 */
using System;
using BatMobile.Export.Options;

namespace BatMobile.Export
{
    public abstract class ExportContextBase
    {
        /// <summary>
        /// A null argument falls back to a predicate that accepts every report.
        /// </summary>
        protected ExportContextBase(Func<Report, bool> canExport = null) { _canExportWithAdditionalConditions = canExport ?? new Func<Report, bool>(r => true); }

        private readonly Func<Report, bool> _canExportWithAdditionalConditions;

        public bool CanExportWithAdditionalConditions(Report report) => _canExportWithAdditionalConditions(report);
    }
}
