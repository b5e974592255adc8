/*
 * Offers follow-up actions after an export job, shows them in a popup and runs the ones picked.
 * Sending by email and downloading are always offered; adding to GED is offered only when the
 * job's pipeline and root site both load and the GED module is editable for that site. The picks
 * come back as one flag value, and download, email and GED then run in that order, each awaited
 * before the next.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Export.Jobs;
using BatMobile.Services;
using BatMobile.Site;
using BatMobile.Skeleton.Save;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Utils;

namespace BatMobile.Export
{
    public static class ExportSuccessOptionsHelper
    {
        public static async Task LaunchSuccessOptionsProcessAsync(ExportJob job)
        {
            var options = new List<ExportSuccessOption>
            {
                ExportSuccessOption.SendEmail,
                ExportSuccessOption.Download
            };

            // If the pipeline or its site can't be loaded, the GED option is left out instead of
            // failing.
            var pipeline = await LazySerialization.GetAsync<ExportPipeline>(job.AncestorId);
            if (pipeline != null)
            {
                var site = await LazySerialization.GetAsync<SiteModel>(pipeline.IdRoot);
                if (site != null && await PermissionsController.CanEditModuleAsync(site, BatMobile.Modules.ApplicationModule.GED, null))
                {
                    options.Add(ExportSuccessOption.AddToGed);
                }
            }

            var popup = new ExportSuccessOptionsPopup(options);

            await DisplayPopupService.Instance.PushPopupAsync(popup);
            var werid = await popup.WaitForOptionsAsync();

            if (werid.HasFlag(ExportSuccessOption.Download))
                await job.DownloadJobDocumentAsync();

            if (werid.HasFlag(ExportSuccessOption.SendEmail))
                await job.GetExportMailSender().LaunchJobMailSendingAsync().NoSync();

            if (werid.HasFlag(ExportSuccessOption.AddToGed))
                await job.AddJobToGedAsync();
        }
    }
}
