/*
 * Exports a site minute's history as an Excel report. GetExportOptions stamps local today at
 * midnight in UTC, the translator's language and the local time zone id. GetOptionsAsync wraps
 * those options with the minute's name and the Excel format. ExportMinuteHistoryAsync shows a
 * message for a minute that is still new. Otherwise it runs ExportHelper with a history export
 * service built from the minute's root id and id, and shows the success notice only when the
 * returned status is Success.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Loc;
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.Skeleton.Utils;
using BatMobile.Services;
using BatMobile.Services.Messager;
using BatMobile.Synchronization.Services.Export;
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Export;

public class ArchiveSiteMinuteExporter : SiteMinuteExporterBase
{
    public ArchiveSiteMinuteExporter(SiteMinute siteMinute) : base(siteMinute)
    {
    }

    protected ArchiveSiteMinuteExportOptionsDto GetExportOptions() =>
        new ArchiveSiteMinuteExportOptionsDto
        {
            Date = DateTools.LocalTodayAtMidnightUtc(),
            Culture = Translator.Language,
            TimeZone = TimeZoneInfo.Local.Id
        };

    protected override async Task<ExportsOptionsBase> GetOptionsAsync()
    {
        var options = new ArchiveSiteMinuteExportsOptionsDto(GetExportOptions())
        {
            Name = _siteMinute.Name,
            Formats =
                EnumerableTools.AsEnumerable(ReportFileFormat.Excel).ToList(),
        };
        return options;
    }

    public async Task ExportMinuteHistoryAsync()
    {
        // A new minute is stopped here, before any export service or options are built.
        if (_siteMinute.IsNew())
        {
            await MessagerServices.ShowMessageAsync(string.Empty, Minutes.generateOnNewReportError);
            return;
        }

        // The service is passed as a factory lambda, so ExportHelper decides when it is built.
        var exportStatus =
            await ExportHelper.TryExportAsync(
                () => new SiteMinuteHistoryExportService(_siteMinute.IdRoot, _siteMinute.Id),
                await GetOptionsAsync() as ArchiveSiteMinuteExportsOptionsDto);

        if (exportStatus == HandleWebServiceStatus.Success) await ExportHelper.NotifyExportSuccessAsync();
    }
}
