/*
 * Keys of the Tags dictionary in IExportsOptions, naming report metadata such as the type, dates
 * and grouping fields, and the export, job, site or reserve ids.
 */
namespace BatMobile.Export
{
    public enum ExportTag
    {
        Type,
        Date,
        GenerationDate,
        Plans,
        Proprietaires,
        Entreprise,
        Numero,
        Lot,
        Role,
        Bien,
        Grille,
        ExportPipelineId,
        ExportJobId,
        ExportGroupType,
        CustomExportId,
        Site,
        Folder,
        SiteMinuteExportId,
        AuditModuleId,
        ReserveId
    }
}
