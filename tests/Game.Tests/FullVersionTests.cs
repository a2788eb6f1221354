/*
 * These tests run the full-version and explorer programs behind a licence, using a server whose
 * student account is given both programs. A logged-in run must dismiss the first-run tutorial
 * tips, nine closes in all, before play-with-friends opens. OpenTheSwitchMission reuses that path:
 * it plays the first mission and moves on to the second, which the two mission tests then play
 * with different block sequences. The last test opens and closes the explorer program's
 * collaboration panel.
 */
using Xunit;

namespace Game.Tests
{
    public class FullVersionTests
    {
        /// <summary>
        /// This is the account JSON given to the server: the student's programList holds an
        /// explorer-program entry with remainingSecond 86400 and a learning-centre entry.
        /// </summary>
        const string FullVersionAndExplorer = "{\"student\":{\"programList\":[{\"type\":\"explorer-program\",\"remainingSecond\":86400},{\"type\":\"learning-centre\"}]}}";

        [Fact]
        public void BehindTheLicenceTheFirstRunTipsGatePlayWithFriendsAndTheLevelPickerSwitchesTheLevel()
        {
            using Player.GameServerProcess server = PlayerRun.ServerWithAccounts(FullVersionAndExplorer);
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            // After one tutorial close, the first learning-centre tip is still showing, and
            // play-with-friends does not open while tips remain.
            string screen = AccountTests.LogIn(run, "student123").Do("click VerifyAppData.OnFullVersionBtnClick").Do("click TutorialManager.CloseTutorialPanel").Screen();
            Assert.Contains("TutorialManager/tutorialText: Learning center tutorial1", screen);
            Assert.DoesNotContain("playgroundPanel [shown]", run.Do("click LearningCenterLevelManager.OnClickPlayWithFriendsButton").Screen());

            // Eight more closes make nine with the one above, the same count OpenTheSwitchMission
            // uses. After them the tutorial overlay is gone and play-with-friends opens.
            for (int i = 0; i < 8; i++) run.Do("click TutorialManager.CloseTutorialPanel");
            screen = run.Do("click LearningCenterLevelManager.OnClickPlayWithFriendsButton").Screen();
            Assert.Contains("LearningCenterLevelManager/playgroundPanel [shown]", screen);
            Assert.DoesNotContain("TutorialManager/overlay [shown]", screen);

            screen = run.Do("click LearningCenterLevelManager.OnClickClosePlayWithFriends").Do("click LearningCenterLevelManager.OnClickOpenLevelSelection").Screen();
            Assert.Contains("levelSelectParent/levelSelectPrefab(Clone)/levelName: Planet Two", screen);
            // levelSelectPrefab(Clone)[1] is the second planet in the picker. Choosing it changes
            // the level and chapter names and closes the picker.
            screen = run.Do("click levelSelectPrefab(Clone)[1]").Do("sec 2").Screen();
            Assert.Contains("LearningCenterLevelManager/levelName: Planet Two", screen);
            Assert.Contains("chapterName: Walking on", screen);
            Assert.DoesNotContain("levelSelectOverlay [shown]", screen);
        }

        /// <summary>Behind the licence, the first planet's first mission played (two Forwards) and Next: its second, with a cracked floor, a switch, a magic box and a door on the way to the goal.</summary>
        static PlayerRun OpenTheSwitchMission(Player.GameServerProcess server)
        {
            // The returned run is not disposed here, so the caller owns it through its using
            // declaration.
            PlayerRun run = AccountTests.LogIn(new PlayerRun(serverUrl: server.Url), "student123").Do("click VerifyAppData.OnFullVersionBtnClick");
            for (int i = 0; i < 9; i++) run.Do("click TutorialManager.CloseTutorialPanel");
            run.Do("click SelectQuestionPanelBase.OnSelectBtnClick").Do("click LearningCenterLevelManager.OnClickStageDescriptionPlayButton").Do("sec 3");
            // Two drops of the first palette block, the two Forwards in the summary, solve the
            // first mission.
            run.DropBlock("LCActionBlocks[0]").DropBlock("LCActionBlocks[0]");
            // Only after the first result is the Next button available, and it must lead to
            // mission 002.
            Assert.Contains("SingleModeGameSceneUIManager/missionNumberText: Mission 002", run.Do("click runButton_Single").Do("sec 30").Do("click ResultPanel.OnClickNextButton").Do("sec 5").Screen());
            return run;
        }

        /// <summary>
        /// These names map the palette blocks used by the two mission tests.
        /// </summary>
        const string Forward = "LCActionBlocks[0]", TurnLeft = "LCActionBlocks[1]", Collect = "ActionsBlock(Clone)";

        [Fact]
        public void TheSwitchOpensTheDoorAndTheMagicBoxShowsTheCrystalThatCollectTakesOnTheWayToTheGoal()
        {
            using Player.GameServerProcess server = PlayerRun.ServerWithAccounts(FullVersionAndExplorer);
            using PlayerRun run = OpenTheSwitchMission(server);
            // Before the run, the magic box is shown where the crystal will appear.
            Assert.Contains("magicBoxParent/starPrefab(Clone)/magicBox [shown]", run.Screen());
            // The Collect block is fourth, between the third and fourth Forward.
            foreach (string block in new[] { Forward, Forward, Forward, Collect, Forward, Forward }) run.DropBlock(block);
            string screen = run.Do("click runButton_Single").Do("sec 30").Screen();
            // One of one crystal and the second star show on the result, and the magic box is
            // gone.
            Assert.Contains("ResultPanel/crystalText: 1/1", screen);
            Assert.Contains("ResultPanel/stars2 [shown]", screen);
            Assert.DoesNotContain("magicBox [shown]", screen);
        }

        [Fact]
        public void TheCrackedFloorBreaksOnceLeftSoAProgramThatCrossesItAgainEndsWithoutAResult()
        {
            using Player.GameServerProcess server = PlayerRun.ServerWithAccounts(FullVersionAndExplorer);
            using PlayerRun run = OpenTheSwitchMission(server);
            // Onto the cracked floor and back, then the way to the goal, which now starts on the broken floor.
            foreach (string block in new[] { Forward, TurnLeft, TurnLeft, Forward, TurnLeft, TurnLeft, Forward, Forward, Forward, Collect, Forward, Forward }) run.DropBlock(block);
            // The longer forty-second wait covers the twelve blocks. The energy bar stays at 0/1
            // and the result panel never opens.
            string screen = run.Do("click runButton_Single").Do("sec 40").Screen();
            Assert.Contains("LCStageResult/energyBarPercentageText: 0/1", screen);
            Assert.DoesNotContain("ResultPanel/resultPanel [shown]", screen);
        }

        [Fact]
        public void TheExplorerProgramsCollaborationTileOpensAndClosesItsInfoPanel()
        {
            using Player.GameServerProcess server = PlayerRun.ServerWithAccounts(FullVersionAndExplorer);
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            // The explorer program's mission list includes a collaboration tile labelled Team
            // mission 2.
            string screen = AccountTests.LogIn(run, "student123").Do("click VerifyAppData.OnExplorerProgramBtnClick").Do("sec 1").Screen();
            Assert.Contains("missionPanelPrefab_Collaboration(Clone)/lowertext: Team mission 2", screen);

            Assert.Contains("LearningCenterLevelUIManager/collaborationPanel [shown]", run.Do("click SelectQuestionPanel_Collaboration.OnSelectBtnClick").Screen());
            Assert.DoesNotContain("collaborationPanel [shown]", run.Do("click LearningCenterLevelManager.OnCloseCollaborationPanelBtnClick").Screen());
        }
    }
}
