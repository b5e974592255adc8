using System.Linq;
using BatMobile.Host.Platform;
using BatMobile.Skeleton.Authentication;
using Xunit;
using static BatMobile.Tests.AppTestHost;

namespace BatMobile.Tests.Start
{
    public class StartTests
    {
        /// <summary>
        /// The start shows the sign-in page. The user types a user name and a password, whose Enter signs in: the server
        /// gives tokens and the user, the licences service no seat, and the app's refusal is printed as its alert. The
        /// refusal emptied the password, so a tap on the sign-in button is refused by the app itself.
        /// </summary>
        [Fact]
        public void SignIn_TypedAndTapped_IsRefusedForWantOfASeat() => Run(async () =>
        {
            StartApp();
            await Until(() => HostScreen.CurrentPage() is AuthenticationPage page && !((AuthenticationPageViewModel)page.ViewModel).IsHardLoading);
            string[] Printed() => AppOutput.ToString().Split('\n').Where(l => l.StartsWith("alert: ")).ToArray();
            using (Serve((request, body) =>
            {
                string path = request.Url.AbsolutePath;
                if (path.EndsWith("/direct-grant/auth")) return (200, "{\"access_token\":\"a1\",\"refresh_token\":\"r1\"}");
                if (path.EndsWith("/meta")) return (200, "{}");
                if (path.EndsWith("/currentuser")) return (200, "{\"id\":\"u1\",\"username\":\"bob\",\"userKey\":\"k-u1\"}");
                if (path.EndsWith("/requestslot")) return (200, "{\"isAuthorized\":false}");
                return (404, "{}");
            }))
            {
                HostScreen.Execute("screen");
                HostScreen.Execute("type 2 bob");
                HostScreen.Execute("type 3 secret");
                await Until(() => Printed().Length == 1);
                HostScreen.Execute($"tap {HostScreen.Find(Wording.Skeleton.connection, "button")}");
                await Until(() => Printed().Length == 2);
            }

            Assert.Contains("1. tap \"BatMobile\"\n2. entry \"\"\n3. entry \"\" (password)\n", AppOutput.ToString());
            Assert.Contains($"\"{Wording.Business.authErrorNoSlotAvailable}\"", Printed()[0]);
            Assert.Contains($"\"{Wording.Skeleton.wrongPW}\"", Printed()[1]);
            Assert.IsType<AuthenticationPage>(HostScreen.CurrentPage());
        });
    }
}
