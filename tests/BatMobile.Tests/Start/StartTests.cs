using Xunit;

namespace BatMobile.Tests.Start
{
    public class StartTests
    {
        [Fact]
        public void Start_ShowsTheSignInPage()
        {
            AppTestHost.StartApp();

            Assert.Contains("page: AuthenticationPage", AppTestHost.AppOutput.ToString());
        }
    }
}
