/*
 * Sends export jobs to the GED through JobsToGedService, downloads their generated documents and
 * picks a mail sender for a job. Each GED call first loads the job's ExportPipeline from the job's
 * pipeline tag to learn the site root id. It then refreshes the authentication token and calls the
 * web service only when that refresh succeeds. Returned GED documents are saved locally for
 * import, and the outcome is reported to the user through notification popups. Downloads depend on
 * the connection check and show a retry message when offline.
 */
using BatMobile.Database;
using BatMobile.Export.Options.Mail;
using BatMobile.Services;
using BatMobile.Site.GED.Import;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Save;
using BatMobile.SkeletonImpl.Users;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Synchronization.Services.Export;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton.Utils;
using BatMobile.Site.GED.Docs;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Export.Jobs
{
    public static class ExportJobExtensions
    {
        #region Public Methods
        /// <summary>
        /// Single-job variant: only the first result of the response is used, so at most one
        /// notification is shown. When the pipeline cannot be loaded, a null site root id is passed
        /// to JobsToGedService. The returned status is the web service status, even when the call
        /// produced no result.
        /// </summary>
        public static async Task<HandleWebServiceStatus> AddJobToGedAsync(this ExportJob job)
        {
            var pipeline = await LazySerialization.GetAsync<ExportPipeline>(job.GetTagFromContainer(ExportTag.ExportPipelineId));;
            // The token is refreshed before any service call; a failed refresh returns Error
            // without contacting the GED.
            var refreshStatus = await AuthenticationTokenRefresher.ExplicitRefreshAsync();
            if (refreshStatus == HandleWebServiceStatus.Success)
            {
                var service = new JobsToGedService(pipeline?.IdRoot);
                var handleDocumentsDto = await WebServicesService.HandleWebServiceAsync(service.PutJobsToGedAsync(job.Id.AsEnumerable()));


                var documentsDto = handleDocumentsDto.Result;
                if (documentsDto != null)
                {
                    var result = documentsDto.Results.FirstOrDefault();

                    if (result != null)
                    {
                        var notificationMessage = string.Empty;
                        var notificationType = NotificationMode.Info;
                        // Each handled state maps to a wording and a popup mode; only Successful
                        // also persists the returned document, and only when one was returned.
                        switch (result.State)
                        {
                            case GEDExportResult.Successful:
                                notificationMessage = Wording.Business.gedImportSucceeded;
                                notificationType = NotificationMode.Success;
                                //Save the doc
                                if (result.Doc != null)
                                    await result.Doc.SaveForImport();
                                break;
                            case GEDExportResult.UnknownError:
                                notificationMessage = Wording.Skeleton.unknownRequestError;
                                notificationType = NotificationMode.Failure;
                                break;
                            case GEDExportResult.NOT_COMPATIBLE_JOB:
                                notificationMessage = Wording.Business.gedImportDocumentError;
                                notificationType = NotificationMode.Warning;
                                break;
                            case GEDExportResult.EXISTING_JOB_DOC:
                                notificationMessage = Wording.Business.gedImportDocumentExists;
                                notificationType = NotificationMode.Info;
                                break;
                        }
                        await NotificationPopup.LaunchNewNotificationAsync(notificationMessage, notificationType, 4000);
                    }
                }
                return handleDocumentsDto.Status;
            }
            else return HandleWebServiceStatus.Error;
        }

        /// <summary>
        /// Batch variant: job ids are grouped by site root id so that one PUT is sent per site, and
        /// the results from all sites are merged by state before any notification. Jobs whose
        /// pipeline cannot be loaded are left out of every request and every count. Example: jobs A
        /// and B on site S1 and job C on site S2 give two requests, [A, B] to S1 and [C] to S2.
        /// </summary>
        public static async Task<HandleWebServiceStatus> AddJobsToGedAsync(this IEnumerable<ExportJob> jobs)
        {
            var jobsBySite = new Dictionary<string, List<string>>();
            foreach (var job in jobs)
            {
                var pipeline = await LazySerialization.GetAsync<ExportPipeline>(job.GetTagFromContainer(ExportTag.ExportPipelineId));
                if(pipeline != null)
                {
                    if (!jobsBySite.ContainsKey(pipeline.IdRoot))
                        jobsBySite.Add(pipeline.IdRoot, new System.Collections.Generic.List<string>());

                    jobsBySite[pipeline.IdRoot].Add(job.Id);
                }
            }
            var results = new Dictionary<GEDExportResult, List<string>>();

            // The token is refreshed once for the whole batch, after the pipelines are resolved.
            var refreshResult = await AuthenticationTokenRefresher.ExplicitRefreshAsync();
            if (refreshResult == HandleWebServiceStatus.Success)
            {
                foreach (var siteId in jobsBySite.Keys)
                {
                    var service = new JobsToGedService(siteId);
                    var handleDocumentsDtoResult = await WebServicesService.HandleWebServiceAsync(service.PutJobsToGedAsync(jobsBySite[siteId]));
                    // A critical error on any site ends the batch at once: sites already processed
                    // keep their saved documents, and no notification is shown for any of them.
                    if (handleDocumentsDtoResult.Status == HandleWebServiceStatus.CriticalError)
                        return HandleWebServiceStatus.CriticalError;
                    var documentsDto = handleDocumentsDtoResult.Result;

                    if (documentsDto != null && documentsDto.Results != null)
                    {
                        foreach (var documentDto in documentsDto.Results)
                        {
                            // Results are bucketed by state across all sites and hold job ids, so
                            // the counts below cover the whole batch.
                            if (!results.ContainsKey(documentDto.State))
                                results.Add(documentDto.State, new System.Collections.Generic.List<string>());

                            results[documentDto.State].Add(documentDto.JobId);
                        }

                        // Successful documents are saved in one bulk call per site.
                        var successes = documentsDto.Results.Where(res => res.State == GEDExportResult.Successful).ToList();
                        if (successes.Any())
                        {
                            //Save the docs
                            await GenericSaver.SaveBulkForImport(successes.Select(suc => suc.Doc));
                        }
                    }
                }

                // One popup is shown for each state present, in this order: successes, unknown
                // errors, incompatible jobs, existing documents. A count above one uses the plural
                // wording formatted with the count. For example, 3 successes show
                // gedImportsSucceeded with 3, while 1 success shows gedImportSucceeded.
                if (results.ContainsKey(GEDExportResult.Successful))
                {
                    var successCount = results[GEDExportResult.Successful].Count();
                    await NotificationPopup.LaunchNewNotificationAsync(successCount > 1 ? string.Format(Wording.Business.gedImportsSucceeded, successCount) : Wording.Business.gedImportSucceeded, NotificationMode.Success, 4000);

                }
                if (results.ContainsKey(GEDExportResult.UnknownError))
                {
                    var errorCount = results[GEDExportResult.UnknownError].Count();
                    await NotificationPopup.LaunchNewNotificationAsync(errorCount > 1 ? string.Format(Wording.Skeleton.unknownRequestErrors, errorCount) : Wording.Skeleton.unknownRequestError, NotificationMode.Failure, 4000);
                }
                if (results.ContainsKey(GEDExportResult.NOT_COMPATIBLE_JOB))
                {
                    var compatibleCount = results[GEDExportResult.NOT_COMPATIBLE_JOB].Count();
                    await NotificationPopup.LaunchNewNotificationAsync(compatibleCount > 1 ? string.Format(Wording.Business.gedImportDocumentsError, compatibleCount) : Wording.Business.gedImportDocumentError, NotificationMode.Warning, 4000);
                }
                if (results.ContainsKey(GEDExportResult.EXISTING_JOB_DOC))
                {
                    var existCount = results[GEDExportResult.EXISTING_JOB_DOC].Count();
                    await NotificationPopup.LaunchNewNotificationAsync(existCount > 1 ? string.Format(Wording.Business.gedImportDocumentsExist, existCount) : Wording.Business.gedImportDocumentExists, NotificationMode.Info, 4000);
                }
                // Success is returned once every site has been processed, whatever the individual
                // results were; only a CriticalError from a site returns something else.
                return HandleWebServiceStatus.Success;
            }
            else return HandleWebServiceStatus.Error;
        }

        /// <summary>
        /// Offline, the user gets a retry message; online, a job without a direct link is skipped
        /// without any message.
        /// </summary>
        public static async Task DownloadJobDocumentAsync(this ExportJob job)
        {
            if (ConnectionHelper.HasInternetConnection)
            {
                if (!string.IsNullOrWhiteSpace(job.DirectLink))
                {
                    // The extension is the text after the last dot of the link; for example, Name
                    // "Report" and a link ending in file.pdf give "Report.pdf".
                    var filename = job.Name + "." + job.DirectLink.Split('.').Last();
                    await DownloadService.DownloadAsync(job.DirectLink, filename);
                }
            }
            else
                await AppViewModel.Instance.MessageAsync(string.Empty, Wording.Skeleton.noInternetConnectionRetry, Wording.Skeleton.ok);
        }

        public static async Task DownloadJobsDocumentAsync(this IEnumerable<ExportJob> jobs)
        {
            if (ConnectionHelper.HasInternetConnection)
            {
                // Null jobs and jobs with a blank link are filtered out; each remaining job
                // becomes a (link, file name) pair, with the file name built as in
                // DownloadJobDocumentAsync.
                await DownloadService.DownloadMultipleAsync(jobs.Where(job => ! string.IsNullOrWhiteSpace(job?.DirectLink)).Select(job => (job.DirectLink, job.Name + "." + job.DirectLink.Split('.').Last())).ToList());
            }
            else
                await AppViewModel.Instance.MessageAsync(string.Empty, Wording.Skeleton.noInternetConnectionRetry, Wording.Skeleton.ok);
        }


        /// <summary>
        /// The report type comes from the job's Type tag. A blank or unparseable tag, or a report
        /// type without its own case, falls back to the base ExportJobMailSender.
        /// </summary>
        public static ExportJobMailSender GetExportMailSender(this ExportJob job)
        {
            var typeString = job.GetTagFromContainer(ExportTag.Type);
            if (!string.IsNullOrWhiteSpace(typeString) && System.Enum.TryParse(typeString, out Options.Report reportType))
            {
                switch (reportType)
                {
                    case Options.Report.CompteRenduReunion:
                        return new SiteMinuteExportJobMailSender(job);
                    case Options.Report.RapportReserves:
                        return new ReservesExportJobMailSender(job);

                    // PV en tous genres
                    case Options.Report.PVLivraison:
                    case Options.Report.PVAnticipe:
                    case Options.Report.PVCles:
                    case Options.Report.PVClesPsla:
                        return new PVExportJobMailSender(job);
                }
            }

            return new ExportJobMailSender(job);
        }
        #endregion
    }
}
