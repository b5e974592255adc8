/*
 * How an export is split: as one full report, grouped by a field, or as a single report.
 */
using System;

namespace BatMobile.Export.Options
{
    public enum ReportType
    {
        Full,
        LotRoleGroup,
        EntrepriseGroup,
        BienGroup,
        GrilleGroup,
        Single
    }
}
