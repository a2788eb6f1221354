using Xunit;

namespace Game.Tests
{
    public class FullVersionTests
    {
        const string FullVersionAndExplorer = "{\"student\":{\"programList\":[{\"type\":\"explorer-program\",\"remainingSecond\":86400},{\"type\":\"learning-centre\"}]}}";

        [Fact]
        public void BehindTheLicenceTheFirstRunTipsGatePlayWithFriendsAndTheLevelPickerSwitchesTheLevel()
        {
            using Player.GameServerProcess server = PlayerRun.ServerWithAccounts(FullVersionAndExplorer);
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            string screen = AccountTests.LogIn(run, "student123").Do("click VerifyAppData.OnFullVersionBtnClick").Do("click TutorialManager.CloseTutorialPanel").Screen();
            Assert.Contains("TutorialManager/tutorialText: Learning center tutorial1", screen);
            Assert.DoesNotContain("playgroundPanel [shown]", run.Do("click LearningCenterLevelManager.OnClickPlayWithFriendsButton").Screen());

            for (int i = 0; i < 8; i++) run.Do("click TutorialManager.CloseTutorialPanel");
            screen = run.Do("click LearningCenterLevelManager.OnClickPlayWithFriendsButton").Screen();
            Assert.Contains("LearningCenterLevelManager/playgroundPanel [shown]", screen);
            Assert.DoesNotContain("TutorialManager/overlay [shown]", screen);

            screen = run.Do("click LearningCenterLevelManager.OnClickClosePlayWithFriends").Do("click LearningCenterLevelManager.OnClickOpenLevelSelection").Screen();
            Assert.Contains("levelSelectParent/levelSelectPrefab(Clone)/levelName: Planet Two", screen);
            screen = run.Do("click levelSelectPrefab(Clone)[1]").Do("sec 2").Screen();
            Assert.Contains("LearningCenterLevelManager/levelName: Planet Two", screen);
            Assert.Contains("chapterName: Walking on", screen);
            Assert.DoesNotContain("levelSelectOverlay [shown]", screen);
        }

        [Fact]
        public void TheExplorerProgramsCollaborationTileOpensAndClosesItsInfoPanel()
        {
            using Player.GameServerProcess server = PlayerRun.ServerWithAccounts(FullVersionAndExplorer);
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            string screen = AccountTests.LogIn(run, "student123").Do("click VerifyAppData.OnExplorerProgramBtnClick").Do("sec 1").Screen();
            Assert.Contains("missionPanelPrefab_Collaboration(Clone)/lowertext: Team mission 2", screen);

            Assert.Contains("LearningCenterLevelUIManager/collaborationPanel [shown]", run.Do("click SelectQuestionPanel_Collaboration.OnSelectBtnClick").Screen());
            Assert.DoesNotContain("collaborationPanel [shown]", run.Do("click LearningCenterLevelManager.OnCloseCollaborationPanelBtnClick").Screen());
        }
    }
}
