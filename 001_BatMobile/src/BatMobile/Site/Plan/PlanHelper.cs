using System.IO;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Modules;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Obvobex;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Site.Plan.PlanInformation;
using BatMobile.Utils;
using SolbeRia.PCL.ResourceBringer;

namespace BatMobile.Site.Plan
{
    /// <summary>
    /// Plan document and plan information helpers shared by the plan, list, form and section pages.
    /// </summary>
    public static class PlanHelper
    {
        /// <summary>
        /// Opens the plan's PDF (its attachment), downloaded once and then read from the cache.
        /// Null when the plan has no document; a network failure throws ConnectionFailedException.
        /// </summary>
        public static async Task<Stream> GetPlanStreamAsync(PlanModel plan)
        {
            if (plan?.Photo == null)
                return null;
            var result = await ResourceBringerService.Instance.BringResourceFileAsync(plan.GetAttachmentKey(plan.Photo.FileName),
                plan.GetAttachmentWebServiceRelativeURI(plan.Photo.FileName), ResourceOutputFormat.ORIGINAL, BringResourceErrorHandling.ThrowsException).NoSync();
            return result.ResourceAvailable ? File.OpenRead(result.ResourcePath) : null;
        }

        /// <summary>
        /// Opens the information of a part: the OBVOBEX handover file (PlanInformationsPage) when the
        /// module is enabled on the site, otherwise the plan information page (plans only).
        /// </summary>
        public static async Task NavigateToPlanInformationsAsync(this PartBaseModel part, IAccessService accessService)
        {
            var site = await SitesAccessor.GetSiteAsync(part.IdRoot);
            if (await ApplicationModule.OBVOBEX.IsEnabledAsync(site, accessService?.ModuleContext))
            {
                var sharedAreasContacts = await site.GetSharedAreasContactsAsync();
                InfosEditionViewModelBase vm = part is PlanModel plan
                    ? new PlanInfosEditionViewModel(site, plan, await plan.GetPlanInfosAsync(),
                        await PlanInfosEditor.GetOrCreateEditorAsync(site.Id, plan.Id), sharedAreasContacts, accessService)
                    : (InfosEditionViewModelBase)new SectionInfosEditionViewModel(site, (SectionBaseModel)part, sharedAreasContacts, accessService);
                await AppViewModel.Instance.NavigateAsync(new PlanInformationsPage(vm));
            }
            else if (part is PlanModel plan)
            {
                await AppViewModel.Instance.NavigateAsync(new PlanInformationPage(new PlanInformationViewModel(plan)));
            }
        }
    }
}
