/*
 * Drives the full-version and explorer-program paths from login onwards. Each test starts its own
 * game server, whose "student" account is given the programList in FullVersionAndExplorer, and a
 * player process through PlayerRun. The test types clicks, block drops and "sec" time steps into
 * the player, then reads what `show` prints. Assertions match lines of that printout, object path
 * included, so a renamed object or changed text breaks them. No test shares a server, player or
 * data folder with another; `using` disposes each.
 */
using Xunit;

namespace Game.Tests
{
    public class FullVersionTests
    {
        /// <summary>
        /// The "student" login answer gets a programList of two entries: an explorer-program
        /// carrying a remainingSecond count, and a learning-centre. ServerWithAccounts copies these
        /// fields onto that account only.
        /// </summary>
        const string FullVersionAndExplorer = "{\"student\":{\"programList\":[{\"type\":\"explorer-program\",\"remainingSecond\":86400},{\"type\":\"learning-centre\"}]}}";

        [Fact]
        public void BehindTheLicenceTheFirstRunTipsGatePlayWithFriendsAndTheLevelPickerSwitchesTheLevel()
        {
            using Player.GameServerProcess server = PlayerRun.ServerWithAccounts(FullVersionAndExplorer);
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            // One close tap is not enough to leave the first tip, so its text is still on screen.
            string screen = AccountTests.LogIn(run, "student123").Do("click VerifyAppData.OnFullVersionBtnClick").Do("click TutorialManager.CloseTutorialPanel").Screen();
            Assert.Contains("TutorialManager/tutorialText: Learning center tutorial1", screen);
            // While the first-run tips are still open, Play with friends does not show the
            // playground panel.
            Assert.DoesNotContain("playgroundPanel [shown]", run.Do("click LearningCenterLevelManager.OnClickPlayWithFriendsButton").Screen());

            // Seven more taps make eight in all, the same count the next test uses to get through
            // the tips.
            for (int i = 0; i < 7; i++) run.Do("click TutorialManager.CloseTutorialPanel");
            screen = run.Do("click LearningCenterLevelManager.OnClickPlayWithFriendsButton").Screen();
            Assert.Contains("LearningCenterLevelManager/playgroundPanel [shown]", screen);
            // The tips' overlay must be gone as well as the panel shown.
            Assert.DoesNotContain("TutorialManager/overlay [shown]", screen);

            // The playground is closed before the level picker is opened; the picker then lists a
            // clone named Planet Two.
            screen = run.Do("click LearningCenterLevelManager.OnClickClosePlayWithFriends").Do("click LearningCenterLevelManager.OnClickOpenLevelSelection").Screen();
            Assert.Contains("levelSelectParent/levelSelectPrefab(Clone)/levelName: Planet Two", screen);
            // The clone at index 1 is chosen, and two seconds of game time let the level switch
            // finish before the screen is read.
            screen = run.Do("click levelSelectPrefab(Clone)[1]").Do("sec 2").Screen();
            Assert.Contains("LearningCenterLevelManager/levelName: Planet Two", screen);
            Assert.Contains("chapterName: Walking on", screen);
            // Choosing a level also hides the picker's overlay.
            Assert.DoesNotContain("levelSelectOverlay [shown]", screen);
        }

        /// <summary>
        /// Short names for the objects DropBlock drags. The first three are palette entries picked
        /// by their index on LCActionBlocks.
        /// </summary>
        const string Forward = "LCActionBlocks[0]", TurnLeft = "LCActionBlocks[1]", TurnRight = "LCActionBlocks[2]", Collect = "ActionsBlock(Clone)";

        [Fact]
        public void TheCrackedFloorRefusesTheWayBackOnceLeftAndTheSwitchAndTheMagicBoxLeadAProgramToTheGoalAndItsCrystal()
        {
            using Player.GameServerProcess server = PlayerRun.ServerWithAccounts(FullVersionAndExplorer);
            using PlayerRun run = AccountTests.LogIn(new PlayerRun(serverUrl: server.Url), "student123").Do("click VerifyAppData.OnFullVersionBtnClick");
            // The first-run tips (the first tap of each ends its typing), then the first mission played in
            // more commands than its two-Forward answer (one star) and Next.
            for (int i = 0; i < 8; i++) run.Do("click TutorialManager.CloseTutorialPanel");
            // Selecting the first mission and pressing play. The three seconds let its stage load
            // before any block is dropped.
            run.Do("click SelectQuestionPanelBase.OnSelectBtnClick").Do("click LearningCenterLevelManager.OnClickStageDescriptionPlayButton").Do("sec 3");
            // Four blocks where two Forwards suffice: the result below shows stars0 but not
            // stars1.
            run.DropBlock(Forward).DropBlock(TurnLeft).DropBlock(TurnRight).DropBlock(Forward);
            string screen = run.Do("click runButton_Single").Do("sec 30").Screen();
            Assert.Contains("ResultPanel/stars0 [shown]", screen);
            Assert.DoesNotContain("ResultPanel/stars1 [shown]", screen);
            screen = run.Do("click ResultPanel.OnClickNextButton").Do("sec 5").Screen();
            Assert.Contains("SingleModeGameSceneUIManager/missionNumberText: Mission 002", screen);

            // Onto the cracked floor and back, then the way to the goal over it: refused, the box never reached.
            foreach (string block in new[] { Forward, TurnLeft, TurnLeft, Forward, TurnLeft, TurnLeft, Forward, Forward, Forward, Collect, Forward, Forward })
                run.DropBlock(block);
            // Twelve blocks use the whole command limit (12/12). The run ends with the magic box
            // still shown, the energy bar at 0/1 and no result panel.
            screen = run.Do("click runButton_Single").Do("sec 40").Screen();
            Assert.Contains("LCCommandUIManager/commandsLimitText: 12/12", screen);
            Assert.Contains("magicBoxParent/starPrefab(Clone)/magicBox [shown]", screen);
            Assert.Contains("LCStageResult/energyBarPercentageText: 0/1", screen);
            Assert.DoesNotContain("ResultPanel/resultPanel [shown]", screen);

            // Reset mends the floor; the same way to the goal opens the door with the switch and the box with the crystal.
            run.Do("click resetButton").Do("sec 3");
            // The earlier route without the detour onto the cracked floor and back: three
            // Forwards, Collect, then two Forwards.
            foreach (string block in new[] { Forward, Forward, Forward, Collect, Forward, Forward }) run.DropBlock(block);
            screen = run.Do("click runButton_Single").Do("sec 30").Screen();
            // The crystal count reaches 1/1, the two-star image shows and the box is no longer
            // displayed.
            Assert.Contains("ResultPanel/crystalText: 1/1", screen);
            Assert.Contains("ResultPanel/stars2 [shown]", screen);
            Assert.DoesNotContain("magicBox [shown]", screen);
        }

        [Fact]
        public void TheExplorerProgramsCollaborationTileOpensAndClosesItsInfoPanel()
        {
            using Player.GameServerProcess server = PlayerRun.ServerWithAccounts(FullVersionAndExplorer);
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            // The explorer program's list is read after one second; it holds a collaboration tile
            // whose lower text is "Team mission 2".
            string screen = AccountTests.LogIn(run, "student123").Do("click VerifyAppData.OnExplorerProgramBtnClick").Do("sec 1").Screen();
            Assert.Contains("missionPanelPrefab_Collaboration(Clone)/lowertext: Team mission 2", screen);

            // The tile's select button shows the collaboration panel, and its close handler hides
            // it again.
            Assert.Contains("LearningCenterLevelUIManager/collaborationPanel [shown]", run.Do("click SelectQuestionPanel_Collaboration.OnSelectBtnClick").Screen());
            Assert.DoesNotContain("collaborationPanel [shown]", run.Do("click LearningCenterLevelManager.OnCloseCollaborationPanelBtnClick").Screen());
        }
    }
}
