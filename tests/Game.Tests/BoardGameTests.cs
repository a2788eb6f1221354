using Xunit;

namespace Game.Tests
{
    public class BoardGameTests
    {
        [Fact]
        public void TheBoardGameOpensOnlyWithTheCameraAllowed()
        {
            using (PlayerRun denied = new PlayerRun())
            {
                string screen = denied.Do("click VerifyAppData.OnARBoardGameProgramBtnClick").Do("sec 3").Screen();
                Assert.StartsWith("== scene: VerifyAppData", screen);
                Assert.Contains("titleText: No camera permission title", screen);
            }

            using PlayerRun run = new PlayerRun(cameraAllowed: true);
            string shown = run.Do("click VerifyAppData.OnARBoardGameProgramBtnClick").Do("sec 3").Screen();
            Assert.StartsWith("== scene: ARBoardGame_Game1Only", shown);
            Assert.Contains("ARBoardGameUIManager/welcomingMessagePanelObj [shown]", shown);
        }
    }
}
