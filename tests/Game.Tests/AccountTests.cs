using Xunit;

namespace Game.Tests
{
    public class AccountTests
    {
        static PlayerRun LogIn(PlayerRun run, string password)
        {
            return run.Do("click LCLoginManager.OnOpenLoginPanelBtnClick")
                .Do("type usernameField student")
                .Do("type passwordField " + password)
                .Do("click LCLoginManager.OnLoginBtnClick");
        }

        [Fact]
        public void HourOfCodeAsAGuestOpensItsLevelMap()
        {
            using PlayerRun run = new PlayerRun();
            string screen = run.Do("click VerifyAppData.OnHourOfCodeProgramBtnClick").Screen();
            Assert.StartsWith("== scene: LearningCenterLevel", screen);
            Assert.Contains("levelName: Hour of Code", screen);
        }

        [Fact]
        public void AWrongPasswordShowsTheFailureAndTheRightOneLogsInAndIsRememberedAtTheNextStart()
        {
            int port = Player.GameServerProcess.FreePort();
            using Player.GameServerProcess server = new Player.GameServerProcess(port);
            string dataDir = PlayerRun.NewDataDir();
            using (PlayerRun run = new PlayerRun(dataDir, server.Url))
            {
                string screen = LogIn(run, "wrong").Screen();
                Assert.Contains("LCLoginUIManager/loginFailedMessageObject [shown]", screen);
                Assert.DoesNotContain("userDisplayNameText", screen);

                run.Do("type passwordField student123").Do("click LCLoginManager.OnLoginBtnClick");
                screen = run.Screen();
                Assert.Contains("userDisplayNameText: Amy Student", screen);
                Assert.DoesNotContain("LCLoginUIManager/loginPanel [shown]", screen);
            }

            using PlayerRun again = new PlayerRun(dataDir, server.Url);
            string restarted = again.Screen();
            Assert.Contains("userDisplayNameText: Amy Student", restarted);
            Assert.Contains("userIdText: ID: 1001", restarted);
        }

        [Fact]
        public void FullVersionWithoutTheProgramOffersItAndLogoutWipesTheSession()
        {
            using PlayerRun run = new PlayerRun();
            LogIn(run, "student123").Do("click VerifyAppData.OnFullVersionBtnClick");
            string screen = run.Screen();
            Assert.StartsWith("== scene: LearningCenterLevel", screen);
            Assert.Contains("fullVersionLearnMorePanel [shown]", screen);

            run.Do("click SettingsPanelModel.OnSettingsBtnClick")
                .Do("click SettingsPanelModel.OnLogoutBtnClick")
                .Do("click SettingsPanelModel.OnLogoutConfirmBtnClick");
            screen = run.Screen();
            Assert.StartsWith("== scene: VerifyAppData", screen);
            Assert.Contains("VerifyAppDataUIManager/loginPanelBtnObject [shown]", screen);
            Assert.DoesNotContain("userDisplayNameText", screen);
        }
    }
}
