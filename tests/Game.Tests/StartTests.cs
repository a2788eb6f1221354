using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartingTheAppShowsTheProgramChoiceOfTheFirstScene()
        {
            string output = new PlayerRun().Run("show\n");
            string screen = PlayerRun.LastScreen(output);
            Assert.StartsWith("== scene: VerifyAppData", screen);
            Assert.Contains("loginBtnText: Btn login", screen);
            Assert.DoesNotContain("Network", screen);
        }
    }
}
