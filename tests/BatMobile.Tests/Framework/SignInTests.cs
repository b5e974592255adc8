using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Sites;
using BatMobile.Skeleton;
using Xunit;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class SignInTests
    {
        [Fact]
        public void OfflineAutoSignIn_LaunchesTheSitesPageOnTheLocalDatabase() => AppTestHost.Run(async () =>
        {
            var vm = await SignInPageAsync();
            PointServersAt($"http://127.0.0.1:{FreePort()}");
            await RememberUserAsync();

            await vm.InitAsync();

            Assert.IsType<SitesPage>(Nav.CurrentPage);
            Assert.Equal(("u1", "s1"), (ApplicationServices.Session.CurrentUser.Id, ApplicationServices.Session.Space.SourceId));
            Assert.Equal("u1", UserSpaceDatabaseManager.Instance.Infos.User);
        });
    }
}
