/*
 * Drives the sign-in page view model against fake servers that answer by URL path. The tests check
 * offline auto sign-in, a refused licence seat, a forbidden space and repeated refused token
 * refreshes. Each test starts from SignInPageAsync or SignedInAsync. Each request is recorded as a
 * "METHOD path" line in a list, and the test waits on the app with Until before it asserts the
 * page, the session and the alerts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton.Authentication;
using BatMobile.Database;
using BatMobile.Sites;
using BatMobile.Skeleton;
using Xunit;
using static BatMobile.Tests.AppTestHost;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class SignInTests : System.IDisposable
    {
        /// <summary>
        /// Runs Leave after each test, because xUnit creates and disposes a new instance of this
        /// class per test.
        /// </summary>
        public void Dispose() => Leave();

        [Fact]
        public void OfflineAutoSignIn_LaunchesTheSitesPageOnTheLocalDatabase() => AppTestHost.Run(async () =>
        {
            var vm = await SignInPageAsync();
            PointServersAt(FreeHost());
            // No Serve is opened in this test. The sign-in that InitAsync starts for the
            // remembered user therefore has to end on the sites page with the session and the
            // local database of user u1 and space s1.
            await RememberUserAsync();

            await vm.InitAsync();

            Assert.IsType<SitesPage>(Nav.CurrentPage);
            Assert.Equal(("u1", "s1"), (ApplicationServices.Session.CurrentUser.Id, ApplicationServices.Session.Space.SourceId));
            Assert.Equal("u1", UserSpaceDatabaseManager.Instance.Infos.User);
        });

        [Fact]
        public void SeatRefusedByTheLicencesService_RefusesTheSignIn_NoOfflineFallback() => AppTestHost.Run(async () =>
        {
            var vm = await SignInPageAsync();
            await RememberUserAsync();
            var asked = new List<string>();
            // The handler answers by path suffix, and any path it does not match gets a 404. The
            // assertion on the PUT request below shows that asked receives method and path.
            using (Serve((request, body) =>
            {
                string path = request.Url.AbsolutePath;
                // The refresh succeeds, so the remembered user gets past the tokens and the
                // current user, and the flow reaches the seat request.
                if (path.EndsWith("/direct-grant/refresh")) return (200, "{\"access_token\":\"a1\",\"refresh_token\":\"r2\"}");
                if (path.EndsWith("/meta")) return (200, "{}");
                if (path.EndsWith("/currentuser")) return (200, "{\"id\":\"u1\",\"username\":\"bob\",\"userKey\":\"k-u1\"}");
                // Refusing the seat is the case under test. The assertions require that no offline
                // sign-in follows: the app stays on the authentication page and the session is
                // null.
                if (path.EndsWith("/requestslot")) return (200, "{\"isAuthorized\":false}");
                return (404, "{}");
            }, asked))
            {
                // The alerts are cleared here so that the Single check below sees only the alert
                // raised by InitAsync.
                Alerts.Clear();
                await vm.InitAsync();
            }

            Assert.Contains(asked, a => a.StartsWith("PUT /microservice-licenses/mydevices/") && a.EndsWith("/requestslot"));
            Assert.IsType<AuthenticationPage>(Nav.CurrentPage);
            Assert.Null(ApplicationServices.Session);
            Assert.Equal(Wording.Business.authErrorNoSlotAvailable, Alerts.Single().Message);
        });

        /// <summary>A sign-in on a space the server now forbids ends on the sign-in page, which is no longer loading.</summary>
        [Fact]
        public void ForbiddenSpace_EndsTheSignIn_ThePageStopsLoading() => AppTestHost.Run(async () =>
        {
            var vm = await SignInPageAsync();
            var asked = new List<string>();
            using (Serve((request, body) =>
            {
                string path = request.Url.AbsolutePath;
                if (path.EndsWith("/auth")) return (200, "{\"access_token\":\"a1\",\"refresh_token\":\"r1\"}");
                if (path.EndsWith("/meta")) return (200, "{}");
                if (path.EndsWith("/currentuser")) return (200, "{\"id\":\"u1\",\"username\":\"bob\",\"userKey\":\"k-u1\"}");
                if (path.EndsWith("/requestslot")) return (200, "{\"isAuthorized\":true}");
                if (path.EndsWith("/spaces")) return (200, "[{\"id\":\"s1\",\"sourceId\":\"s1\",\"name\":\"A\"}]");
                if (path.EndsWith("/invitations")) return (200, "[]");
                // Every path the handler does not match gets 403 with this error, including the
                // application template request the test waits for.
                return (403, "{\"error\":\"db_access_forbidden\"}");
            }, asked))
            {
                (vm.Username, vm.Password) = ("bob", "secret");
                // Execute is not awaited, so the test polls until the template request has been
                // seen and the page has stopped loading.
                vm.ConnectionCommand.Execute(null);
                await Until(() => asked.Any(a => a.EndsWith("/applicationtemplate")) && !vm.IsLoading);
            }

            Assert.IsType<AuthenticationPage>(Nav.CurrentPage);
            Assert.Null(ApplicationServices.Session);
        });

        /// <summary>A refused token refresh asks for the password again; three refused sign-ins (no seat) sign the user out.</summary>
        [Fact]
        public void RefusedRefresh_RelogPopupAsksThePassword_ThreeRefusalsSignOut() => AppTestHost.Run(async () =>
        {
            var page = await SignedInAsync();
            using (ServeOnline((request, body) =>
            {
                string path = request.Url.AbsolutePath;
                // Every refresh is rejected, which makes the app ask for the password again
                // through the relog popup.
                if (path.EndsWith("/refresh")) return (400, "{\"error\":\"invalid_grant\"}");
                if (path.EndsWith("/auth")) return (200, "{\"access_token\":\"a1\",\"refresh_token\":\"r1\"}");
                if (path.EndsWith("/meta")) return (200, "{}");
                if (path.EndsWith("/currentuser")) return (200, "{\"id\":\"u1\",\"username\":\"bob\",\"userKey\":\"k-u1\"}");
                return path.EndsWith("/requestslot") ? (200, "{\"isAuthorized\":false}") : (401, "{}");
            }, new List<string>()))
            {
                // Taps the overflow item with this glyph to start the action that triggers the
                // refresh.
                await TapOverflowItemAsync(page, "\uF406");
                // Each round waits for the popup while exactly i - 1 alerts are shown, types a
                // wrong password into the last entry, then waits for alert i. In round 2, for
                // example, the popup must be up with 1 alert, and the round ends at 2.
                for (int i = 1; i <= 3; i++)
                {
                    await Until(() => BatMobile.Host.Platform.HostScreen.CurrentPage() is RelogPopup && Alerts.Count == i - 1);
                    BatMobile.Host.Platform.HostScreen.Type(BatMobile.Host.Platform.HostScreen.Lines().Last(l => l.Kind == "entry").Number, "wrong");
                    await Until(() => Alerts.Count >= i);
                }
                // After the third refusal the app must be on the authentication page with no
                // session.
                await Until(() => Nav.CurrentPage is AuthenticationPage && ApplicationServices.Session == null);
            }
            Assert.All(Alerts.Take(3), a => Assert.Equal(Wording.Business.authErrorNoSlotAvailable, a.Message));
        });
    }
}
