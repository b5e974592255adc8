/*
 * Exercises the help popup reached from the sign-in page: its first four contact actions and the
 * server diagnosis. OpenedAsync collects what the actions hand to the platform as lines such as
 * "open: ..." or "mail: ...". Alerts catches any alert, and it must stay empty. The diagnosis runs
 * once against a local server, then again after that server is disposed and the password is
 * emptied.
 */
using System.Collections.Generic;
using System.Linq;
using BatMobile.Skeleton;
using BatMobile.Support.ServerDiagnostic;
using Rg.Plugins.Popup.Services;
using Xunit;
using static BatMobile.Tests.AppTestHost;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class HelpTests : System.IDisposable
    {
        public void Dispose() => Leave();

        [Fact]
        public void Help_ContactPopup_OpensTheSitesMailAndDialer_DiagnosisReportsServerAndUser() => AppTestHost.Run(async () =>
        {
            var vm = await SignInPageAsync();
            await vm.OpenHelpPopupCommand.ExecuteAsync();
            // The help popup is the only popup on the stack.
            var contact = (ContactPopupViewModel)((ContactPopup)PopupNavigation.Instance.PopupStack.Single()).BindingContext;
            // Clears alerts left from the sign-in, so the later empty check covers only these
            // actions.
            Alerts.Clear();
            string opened = await OpenedAsync(async () =>
            {
                // Runs the actions in order; each hands one target to the platform, giving one
                // line per action.
                foreach (var action in contact.ContactActions.Take(4))
                    await action.Command.ExecuteAsync();
            });
            var lines = opened.Split('\n');
            Assert.Equal(new[] { "open: http://127.0.0.1:8080/support/home", "open: http://127.0.0.1:8080/" }, lines.Take(2));
            Assert.StartsWith("mail: to contact@localhost;", lines[2]);
            Assert.Equal("open: tel:+33000000000", lines[3]);
            Assert.Empty(Alerts);

            // The last action opens the diagnostic popup on top of the contact popup.
            await contact.ContactActions.Last().Command.ExecuteAsync();
            var diagnostic = (ServerDiagnosticViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
            (diagnostic.CurrentUsername, diagnostic.CurrentPassword) = ("bob", "pw");
            var asked = new List<string>();
            // Answers metadata and the current user on their paths, and token JSON for any other
            // path.
            using (Serve((request, body) => request.Url.AbsolutePath.EndsWith("/meta") ? (200, "{\"obvobexUrl\":\"http://obvobex.test\"}")
                : request.Url.AbsolutePath.EndsWith("/currentuser") ? (200, "{\"id\":\"u1\",\"username\":\"bob\"}")
                : (200, "{\"access_token\":\"a1\",\"refresh_token\":\"r1\"}"), asked))
            {
                // The listener is disposed when this block ends, so the second run finds no
                // server.
                await diagnostic.LaunchDiagnosticCommand.ExecuteAsync();
            }
            // The report shows the metadata the server sent.
            Assert.Contains("\n\nSuccess:\n", diagnostic.Response);
            Assert.Contains("http://obvobex.test", diagnostic.Response);
            Assert.Contains("User authentication successful (bob).", diagnostic.Response);

            // The server is gone and no password is typed: both are told in the report, which is still sent.
            diagnostic.CurrentPassword = "";
            await diagnostic.LaunchDiagnosticCommand.ExecuteAsync();
            Assert.DoesNotContain("Success", diagnostic.Response);
            Assert.Contains("Can't check user:\nLogin or password missing.", diagnostic.Response);
            // Sending the report still hands a mail to the platform, even though both checks
            // failed.
            Assert.StartsWith("mail: to ", await OpenedAsync(() => diagnostic.SendDiagnosticCommand.ExecuteAsync()));
            Assert.Empty(Alerts);

            // Closing the contact popup also leaves no diagnostic popup above it.
            await contact.ClosePopupCommand.ExecuteAsync();
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        });
    }
}
