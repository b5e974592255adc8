using System;
using System.IO;
using Xunit;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class SignInPageTests : System.IDisposable
    {
        public void Dispose() => Leave();

        [Fact]
        public void ForgotPassword_OpensTheServersPageForTheTypedUser() => AppTestHost.Run(async () =>
        {
            var vm = await SignInPageAsync();
            string host = $"http://127.0.0.1:{FreePort()}";
            PointServersAt(host);
            var opened = new StringWriter();
            var console = Console.Out;
            Console.SetOut(opened);
            try
            {
                vm.Username = "";
                await vm.OpenForgotPasswordCommand.ExecuteAsync();
                vm.Username = "Bob";
                await vm.OpenForgotPasswordCommand.ExecuteAsync();
            }
            finally
            {
                Console.SetOut(console);
            }

            string page = host + "/webservices/authentication/direct-grant/forget-password";
            Assert.Equal($"open: {page}\nopen: {page}?username=bob\n", opened.ToString());
        });
    }
}
