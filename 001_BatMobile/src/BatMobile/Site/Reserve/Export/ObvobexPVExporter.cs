/*
 * Exports reserves with OBVOBEX options. It supplies its own options type, runs the base fill, and
 * then copies the signatory choices from the export options view model into that type.
 */
using BatMobile.Export;
using BatMobile.Site.Reserve.Export.Options;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Export
{
    public class ObvobexPVExporter : ReservesExporter
    {
        public ObvobexPVExporter ( BatMobile.Export.Options.Report report, ReportRequestSource requestSource, ReservesExportContext context )
        : base ( report, requestSource, context )
        {
        }

        /// <summary>
        /// Supplies the OBVOBEX options type so that FillOptionsForExport can set the signatories.
        /// </summary>
        protected override ReserveExportsOptions GetNewExportsOptions ( )
        {
            return new ObvobexPVExportsOptionsDto ( new ObvobexPVExportOptionsDto ( ) );
        }

#nullable enable

        protected override void FillOptionsForExport ( ReserveExportOptions options )
        {
            // The base fill runs first. The signatories are set only when the options are the
            // OBVOBEX type, and any other options type passes through unchanged.
            base.FillOptionsForExport ( options );
            if ( options is ObvobexPVExportOptionsDto obvobexPVExportOptionsDto )
            {
                obvobexPVExportOptionsDto.Signatories = GetSignatoriesFromExportVM ( _reservesExportOptionsVM );
            }
        }

        protected HashSet<Signatory>? GetSignatoriesFromExportVM ( ReservesExportOptionsViewModel? exportOptionsVM )
        {
            // Each checked flag adds one member. With both flags set the set holds two entries,
            // and with neither set the method returns an empty set rather than null.
            var signatories = new HashSet<Signatory>();
            if ( exportOptionsVM.SignatoryConseil )
            {
                signatories.Add ( Signatory.CoOwnershipBoard );
            }

            if ( exportOptionsVM.SignatorySyndic )
            {
                signatories.Add ( Signatory.PropertyManagementCompany );
            }

            return signatories;
        }
    }
}
