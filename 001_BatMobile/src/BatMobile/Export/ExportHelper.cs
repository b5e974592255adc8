/*
 * Gates and launches report exports. CanExportReport decides whether a report may be offered in a
 * given context. The Launch methods close open popups, flag the context as loading, run the
 * matching exporter only when online, and then clear the flag. TryExportAsync is the shared path
 * that sends export options to the export service and stores the returned pipeline and jobs
 * locally for import.
 */
using BatMobile.Database.Accessors;
using BatMobile.Export.Jobs;
using BatMobile.Export.Options;
using BatMobile.Modules;
using BatMobile.SDK.Controls.Notification;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Reserve.Export;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Users;
using BatMobile.Synchronization.Services.Export;
using BatMobile.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Wording;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Export
{
    public static class ExportHelper
    {
        public static bool CanExportReport(Report report, IExportContext context)
        {
            // The starting condition is false in a demo session and false unless the report exists
            // for the current UI language; each restriction below can only turn it false.
            var canExportReport = !ApplicationServices.Session.IsDemoSession &&
                                  report.IsAvailableForLanguage(DefaultLanguageExtensions.GetDefaultLanguageFromShortString(SDK.Loc.Translator.Language));
            // The context is resolved once per report; the restriction checks below test its
            // concrete type.
            var exportContext = context.GetExportContext(report);

            if (report.IsForbiddenForSubcontractor())
            {
                canExportReport = canExportReport && !ApplicationServices.Session.CurrentUser.IsSubcontractor();
            }

            if (report.IsObvobexRestricted())
            {
                // Requires the reserves context to use the OBVOBEX access service; any other context
                // fails.
                canExportReport = canExportReport && exportContext is ReservesExportContext reservesContext && reservesContext.AccessService is Site.Reserve.OBVOBEX.ObvobexReserveAccessService;
            }

            if (report.IsOPRRestricted())
            {
                // OPR-restricted reports need a reserves context whose access service's reserve
                // module is the OPR module.
                canExportReport = canExportReport && exportContext is ReservesExportContext reservesContext && reservesContext.AccessService.ReserveModule.GetModule() == ApplicationModule.OPR;
            }

            if (report.IsAuditRestricted())
            {
                canExportReport = canExportReport && exportContext is AuditElementsExportContext;
            }

            // The context's own extra conditions get the last word; a report carrying several
            // restriction flags must satisfy all of them.
            return canExportReport && exportContext.CanExportWithAdditionalConditions(report);
        }

        public static async Task LaunchReservesExportProcessAsync(Report report, ReportRequestSource requestSource, IExportContext context)
        {
            await DisplayPopupService.Instance.CloseAllPopupAsync();
            context.IsLoading = true;
            if (ConnectionHelper.HasInternetConnection)
            {
                var exportContext = context.GetExportContext(report);
                // Contexts that are not reserves contexts fall through silently: nothing is
                // exported and only the loading flag is reset.
                if (exportContext is ReservesExportContext rec)
                {
                    // Exactly one exporter is chosen by report kind below, then run with
                    // ExportReservesAsync.
                    ReservesExporter exporter;
                    // Shared-area reports are checked first, so they take the OBVOBEX exporter even if
                    // also a reception report.
                    if (report.IsSharedAreasReport())
                    {
                        exporter = new ObvobexPVExporter(report, requestSource, rec);
                    }
                    else if (report == Report.PVReception || report == Report.PVReceptionLot)
                    {
                        // Reception reports need the site information, which is fetched before the
                        // exporter is built.
                        exporter = new ReservesReceptionExporter(report, requestSource, rec, await rec.Site.GetSiteInfosAsync());
                    }
                    else if (report == Report.FicheReserve)
                    {
                        exporter = new ReservesFicheExporter(requestSource, rec);
                    }
                    else
                    {
                        // Every other report uses the plain ReservesExporter.
                        exporter = new ReservesExporter(report, requestSource, rec);
                    }
                    await exporter.ExportReservesAsync();
                }
            }
            else
            {
                // When offline, the user gets a connection message instead and no exporter is
                // created.
                await Messager.MessageAsync(string.Empty, Wording.Skeleton.serviceAccessConnection + " " + Wording.Skeleton.verifyConnectionRetry, Wording.Skeleton.ok);
            }
            context.IsLoading = false;
        }

        public static async Task LaunchAuditElementsExportProcessAsync(IAuditElementsExportContext auditContext)
        {
            await DisplayPopupService.Instance.CloseAllPopupAsync();
            auditContext.IsLoading = true;
            if (ConnectionHelper.HasInternetConnection)
            {
                // Audit exports need no report choice: one AuditElementsExporter works from the
                // audit context.
                var exporter = new AuditElementsExporter(auditContext);
                await exporter.ExportAuditElementsAsync();
            }
            else
            {
                await Messager.MessageAsync(string.Empty, Wording.Skeleton.serviceAccessConnection + " " + Wording.Skeleton.verifyConnectionRetry, Wording.Skeleton.ok);
            }
            auditContext.IsLoading = false;
        }

        public static async Task NotifyExportSuccessAsync()
        {
            // Shows the export-request-sent success notification, with 10000 as the duration
            // argument.
            await NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.exportRequestSent, NotificationMode.Success, 10000);
        }

        /// <summary>
        /// Exports <paramref name="options"/> and store resulting <see cref="ExportJob"/>
        /// </summary>
        /// <param name="createExportService">The function to create the appropriate <see cref="IExportService{T}"/>.</param>
        /// <param name="options">The object to export.</param>
        /// <returns>A <see cref="HandleWebServiceStatus"/> indicating whether export was successful.</returns>
        public static async Task<HandleWebServiceStatus> TryExportAsync<T>(Func<IExportService<T>> createExportService, T options) where T : ExportsOptionsBase
        {
            // The authentication token is refreshed explicitly first; any non-success refresh
            // returns Error rather than the refresh status, and the export call is never made.
            var refreshStatus = await AuthenticationTokenRefresher.ExplicitRefreshAsync();
            if (refreshStatus == HandleWebServiceStatus.Success)
            {
                var exportService = createExportService();
                var pipelineDtoHandle = await WebServicesService.HandleWebServiceAsync(exportService.ExportAsync(options));
                // Example: a Success status with a null Result stores nothing but still returns
                // Success to the caller.
                if (pipelineDtoHandle.Status == HandleWebServiceStatus.Success && pipelineDtoHandle.Result != null)
                {
                    var pipelineDto = pipelineDtoHandle.Result;

                    // The base pipeline is saved before its jobs; the jobs are then saved
                    // concurrently and all awaited.
                    var basePipeline = pipelineDto.ToBasePipeline();
                    if (basePipeline != null)
                    {
                        await basePipeline.SaveForImport().NoSync();
                    }

                    var jobTasks = pipelineDto.Jobs.Select(job => job.SaveForImport());

                    await Task.WhenAll(jobTasks);
                }

                return pipelineDtoHandle.Status;
            }

            return HandleWebServiceStatus.Error;
        }

    }
}
