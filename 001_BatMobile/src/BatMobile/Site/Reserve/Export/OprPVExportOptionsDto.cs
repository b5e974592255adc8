/*
 * Extends the reserve export options with acceptance details: a status, dates, lot and company
 * references, and optional comment and rejection text.
 */
using BatMobile.Site.Reserve.Export.Options;
using System;

#nullable enable

namespace BatMobile.Site.Reserve.Export
{
    [System.Serializable]
    public class OprPVExportOptionsDto : ReserveExportOptions
    {
        public string? Comment { get; set; }
        public AcceptanceStatus AcceptanceStatus { get; set; }
        public string? LotId { get; set; }
        public string? EntrepriseId { get; set; }
        public string? EntrepriseContact { get; set; }
        /// <summary>
        /// EffectiveDate and Deadline are non-nullable, so they hold DateTime.MinValue until they
        /// are assigned.
        /// </summary>
        public DateTime EffectiveDate { get; set; }
        public DateTime Deadline { get; set; }
        public string? RejectReason { get; set; }
    }
}
