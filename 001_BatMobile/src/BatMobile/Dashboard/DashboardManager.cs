/*
 * Exposes a command that opens the dashboard. It fetches the dashboard data from the injected
 * context, wraps that data with a fresh ModuleContext in a new DashboardViewModel, and navigates
 * to a DashboardPage through the app view model.
 */
using BatMobile.Modules;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Dashboard
{
    public class DashboardManager
    {
        IDashboardContext _dashboardContext;

        public MutexAsyncCommand OpenDashboardCommand { get; set; }

        public DashboardManager(IDashboardContext dashboardContext)
        {
            _dashboardContext = dashboardContext;
            // The can-execute predicate disables the command for subcontractor users. It reads the
            // session's current user each time it is evaluated.
            OpenDashboardCommand = new MutexAsyncCommand(OpenDashboardAsync, () => !Session.CurrentUser.IsSubcontractor());
        }


        async Task OpenDashboardAsync()
        {
            // The data fetch is awaited before the page is built, so if the fetch fails, no
            // navigation happens.
            await AppViewModel.Instance.NavigateAsync(new DashboardPage(new DashboardViewModel(await _dashboardContext.GetDashboardDataContextAsync(), new ModuleContext())), true, false, null);
        }
    }
}
