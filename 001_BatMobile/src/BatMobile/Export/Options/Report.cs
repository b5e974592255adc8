/*
 * Serializable identifier of each report kind. IExportContext.GetExportContext takes one of these
 * values to build the matching export context. Inserting a member shifts the numeric value of
 * every member after it.
 */
using System;

namespace BatMobile.Export.Options
{
    [Serializable]
    public enum Report
    {
        CompteRenduReunion,
        RapportReserves,
        FicheReserve,
        PVLivraison,
        PVLivraisonSyndic,
        PVAnticipe,
        PVCles,
        PVClesSyndic,
        PVClesPsla,
        PVReception,
        PVReceptionLot,
        PointsControle,
        RapportMontage,
        RapportStatistiques,
        RapportBilan,
        Exe4,
        Exe5,
        Exe6,
        Exe7,
        Exe8,
        Audit,
        Custom,
        ArchiveSiteMinutes
    }
}
