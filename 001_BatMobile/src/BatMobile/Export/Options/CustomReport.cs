/*
 * Serializable ids of custom statistics reports: detailed or synthetic advanced statistics, and
 * unit, agency or national statistics.
 */
using System;

namespace BatMobile.Export.Options
{
    [Serializable]
    public enum CustomReport
    {
        BrabemexDetailedAdvancedStatistics,
        BrabemexSyntheticAdvancedStatistics,
        BrabemexBusinessUnitStatistics,
        BrabemexAgencyStatistics,
        BrabemexNationalStatistics
    }
}
