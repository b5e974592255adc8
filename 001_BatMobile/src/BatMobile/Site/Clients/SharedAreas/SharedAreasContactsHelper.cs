/*
 * Opens the shared-area contacts page for a site, with a view model built from the site, its
 * contacts and a new editor.
 */
using BatMobile.Database.Accessors;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using System;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;
using Xamarin.Essentials;
using BatMobile.Utils;

namespace BatMobile.Site.Clients.SharedAreas
{
    public static class SharedAreasContactsHelper
    {
        #region Edition callbacks

        public static async Task LaunchSharedAreasContactsEditionAsync(string siteId, IAccessService accessService)
        {
            var site = await SitesAccessor.GetSiteAsync(siteId);
            // CreateEditorAsync loads the site and contacts again from the same siteId.
            await AppViewModel.Instance.NavigateAsync(new SharedAreasContactsPage(
                new SharedAreasContactsViewModel(site, await site.GetSharedAreasContactsAsync(),
                    await SharedAreasContactsEditor.CreateEditorAsync(siteId), accessService)), true, false, null);
        }
        #endregion
    }
}
