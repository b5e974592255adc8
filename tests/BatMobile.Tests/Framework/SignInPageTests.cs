/*
 * Checks that the sign-in page's forgot-password command opens the password-reset page for the
 * server host set by the test. The username typed at that moment decides whether the page gets a
 * username query.
 */
using System;
using System.IO;
using Xunit;
using static BatMobile.Tests.AppTestHost;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class SignInPageTests : System.IDisposable
    {
        /// <summary>
        /// xUnit disposes each test class instance after its test, so Leave runs after every test
        /// here.
        /// </summary>
        public void Dispose() => Leave();

        [Fact]
        public void ForgotPassword_OpensTheServersPageForTheTypedUser() => AppTestHost.Run(async () =>
        {
            var vm = await SignInPageAsync();
            string host = FreeHost();
            PointServersAt(host);
            // OpenedAsync returns each page the app asked to open, one "open: " line per request,
            // in order.
            string opened = await OpenedAsync(async () =>
            {
                // The empty name must open the bare page, and the second call must add the name in
                // lowercase, as the expected text requires.
                vm.Username = "";
                await vm.OpenForgotPasswordCommand.ExecuteAsync();
                vm.Username = "Bob";
                await vm.OpenForgotPasswordCommand.ExecuteAsync();
            });

            string page = host + "/webservices/authentication/direct-grant/forget-password";
            Assert.Equal($"open: {page}\nopen: {page}?username=bob\n", opened);
        });
    }
}
