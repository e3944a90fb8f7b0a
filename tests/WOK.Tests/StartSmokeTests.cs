using Xunit;

namespace WOK.Tests
{
    public class StartSmokeTests
    {
        [Fact]
        public void SignedInPlayerReachesTheWall()
        {
            StartHost.Start();
            StartHost.SignIn();
            Assert.True(StartHost.Visible("MainView"));
        }
    }
}
