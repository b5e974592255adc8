/*
 * Serializable option DTOs for archiving a site minute. The outer exports options wrap one export
 * options object: the parameterless constructor creates an empty one, and the other constructor
 * hands a given one to the base constructor.
 */
using System;
using BatMobile.Export;

namespace BatMobile.Site.CompteRendu.Export;

#region Nested Types

#region Export

[Serializable]
public class ArchiveSiteMinuteExportsOptionsDto : ExportsOptionsBase
{
    #region Constructors

    public ArchiveSiteMinuteExportsOptionsDto()
    {
        ExportOptions = new ArchiveSiteMinuteExportOptionsDto();
    }

    public ArchiveSiteMinuteExportsOptionsDto(ArchiveSiteMinuteExportOptionsDto options) : base(options)
    {
    }

    #endregion Constructors
}

[Serializable]
public class ArchiveSiteMinuteExportOptionsDto : ExportOptionsBase
{
    #region Constructors

    public ArchiveSiteMinuteExportOptionsDto()
    {
    }

    #endregion Constructors
}

#endregion Export

#endregion Nested Types
