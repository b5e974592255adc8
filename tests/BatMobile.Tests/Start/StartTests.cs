using System;
using System.IO;
using BatMobile.Host;
using BatMobile.Host.Platform;
using Xunit;

namespace BatMobile.Tests.Start
{
    public class StartTests
    {
        [Fact]
        public void Start_ShowsTheSignInPage()
        {
            Environment.SetEnvironmentVariable("PCLSTORAGE_LOCALSTORAGE", Path.Combine(Path.GetTempPath(), "BatMobile.Tests.Start"));
            var output = new StringWriter();
            HostForms.Init();

            HostForms.MainLoop.Invoke(() => Program.Start(output));

            Assert.Contains("page: AuthenticationPage", output.ToString());
        }
    }
}
