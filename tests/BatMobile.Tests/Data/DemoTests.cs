using System.IO;
using System.Linq;
using BatMobile.Database;
using BatMobile.Demo;
using BatMobile.Services.Messager;
using BatMobile.Sites;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Framework;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace BatMobile.Tests.Data
{
    public class DemoTests : SignedInTests
    {
        /// <summary>K: "demo" on the sign-in page unzips the bundled demo database into the demo folder, opens it in a demo
        /// session on the sites page and shows the demo popup; sync is off in demo.</summary>
        [Fact]
        public void Demo_OpensTheBundledDatabaseOnTheSitesPage_WithSyncOff() => AppTestHost.Run(async () =>
        {
            AppTestHost.StartApp();
            await AppTestHost.Until(() => AppViewModel.Instance?.Nav?.RootPage is AuthenticationPage);
            var nav = AppViewModel.Instance.Nav;
            var vm = (AuthenticationPageViewModel)((AuthenticationPage)nav.RootPage).ViewModel;
            await AppTestHost.Until(() =>
            {
                PopupNavigation.Instance.PopupStack.OfType<MessagePopup>().FirstOrDefault()?.CloseCommand.Execute(null);
                return !vm.IsHardLoading;
            });

            await vm.StartDemoModeCommand.ExecuteAsync();

            await AppTestHost.Until(() => nav.CurrentPage is SitesPage && PopupNavigation.Instance.PopupStack.OfType<DemoPopup>().Any());
            Assert.True(ApplicationServices.Session.IsDemoSession);
            Assert.Equal((Session.DEMO_USERID, Session.DEMO_SPACE), (UserSpaceDatabaseManager.Instance.Infos.User, UserSpaceDatabaseManager.Instance.Infos.Space));
            Assert.True(File.Exists(Path.Combine(DemoHelper.GetDemoFolderPath(), UserSpaceDatabaseManager.GetDatabaseDefaultFileName(Session.DEMO_SPACE))));
            var sites = (SitesViewModel)((IPageSkeleton)nav.CurrentPage).ViewModel;
            Assert.False(sites.SynchronizationManager.SynchronizeSitesCommand.CanExecute(null));
            await BatMobile.Services.DisplayPopupService.Instance.CloseAllPopupAsync();
        });
    }
}
