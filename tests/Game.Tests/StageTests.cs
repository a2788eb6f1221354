/*
 * Plays single-player Hour of Code missions through the player process. It covers the tutorial,
 * running programs, the AR view, functions, the developer list, loops and ifs, unfinished runs and
 * the older stage scene. Most tests reach a playable mission through
 * PutForwardBlocksInTheFirstHourOfCodeMission, which replays TutorialSteps. Tests that check what
 * the game sent start their own server and read its results back with PlayerRun.Sent. Tests
 * without a server URL leave PlayerRun to start one of its own.
 */
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test runs its own player process, and each of its server-backed tests has its own
    /// server.
    /// </summary>
    public class StageTests
    {
        /// <summary>The steps of the first Hour of Code mission's tutorial, each with the tip it opens, up to where the learner builds freely.</summary>
        static readonly (string[] Commands, string Tip)[] TutorialSteps =
        {
            (new[] { "down LCActionBlocks[0]", "enter LCActionBlocksAnswer[0] LCCommandManager.mainPanelBaseCollider", "up LCActionBlocks[0]",
                "down LCActionBlocks[2]", "drag LCActionBlocks[2] 960 0", "enter LCActionBlocksAnswer[0] LCCommandManager.mainPanelBaseCollider", "up LCActionBlocks[2] 960 0" }, "Tutorial e 01 01 2"),
            (new[] { "click runButton_Single", "sec 10" }, "Tutorial e 01 01 3"),
            (new[] { "click stopButton", "sec 2" }, "Tutorial e 01 01 4"),
            (new[] { "down LCActionBlocksAnswer[1]", "drag LCActionBlocksAnswer[1] 100 100", "exit LCActionBlocksAnswer[0] LCCommandManager.mainPanelBaseCollider", "up LCActionBlocksAnswer[0] 100 100" }, "Tutorial e 01 01 5"),
            (new[] { "click resetButton", "sec 2" }, "Tutorial e 01 01 6"),
        };

        /// <summary>Closes the open tip (the first tap ends its typing).</summary>
        static PlayerRun CloseTip(PlayerRun run) => run.Do("click TutorialManager.CloseTutorialPanel").Do("click TutorialManager.CloseTutorialPanel");

        /// <summary>As a guest, opens the first Hour of Code mission (the goal two tiles ahead), follows its tutorial and drags Forward blocks into the main panel.</summary>
        static void PutForwardBlocksInTheFirstHourOfCodeMission(PlayerRun run, int blocks = 2)
        {
            // As a guest: choose Hour of Code, select the first mission, play it, and wait two
            // seconds for it to load.
            run.Do("click VerifyAppData.OnHourOfCodeProgramBtnClick").Do("sec 1")
                .Do("click SelectQuestionPanelBase.OnSelectBtnClick")
                .Do("click LearningCenterLevelManager.OnClickStageDescriptionPlayButton")
                .Do("sec 2");
            // Closes the tip shown on entering the mission, before the first step.
            CloseTip(run);
            // Each step's commands open its tip, which is then closed; the tip text is checked
            // only in the tutorial test.
            foreach ((string[] commands, string tip) in TutorialSteps)
            {
                foreach (string command in commands) run.Do(command);
                CloseTip(run);
            }
            // A count of 0 leaves the main panel empty, and 1 stops the program one tile short.
            for (int i = 0; i < blocks; i++)
                run.DropBlock("LCActionBlocks[0]");
        }

        [Fact]
        public void TheFirstMissionsTutorialStepsShowInTurnAndFreeTheProgramAtTheEnd()
        {
            using PlayerRun run = new PlayerRun();
            // No server URL, so PlayerRun starts a server of its own.
            run.Do("click VerifyAppData.OnHourOfCodeProgramBtnClick").Do("sec 1").Do("click SelectQuestionPanelBase.OnSelectBtnClick").Do("click LearningCenterLevelManager.OnClickStageDescriptionPlayButton");
            // WaitFor gets 60 seconds here, not the default 20.
            Assert.Contains("TutorialManager/tutorialText: Tutorial e 01 01 1", run.WaitFor("Tutorial e 01 01 1", 60));
            // Until its step, a Turn right is refused.
            Assert.DoesNotContain("actionText: Turn right", run.Do("click TutorialManager.CloseTutorialPanel")
                .DropBlock("LCActionBlocks[2]").Screen());
            // The first step first drops Forward and then Turn right, which the tutorial now
            // accepts.
            foreach ((string[] commands, string tip) in TutorialSteps)
            {
                foreach (string command in commands) run.Do(command);
                // Each step must bring up the tip paired with it in TutorialSteps.
                Assert.Contains("TutorialManager/tutorialText: " + tip, run.WaitFor(tip, 60));
                run.Do("click TutorialManager.CloseTutorialPanel");
            }
            // The program is free: a block dropped in offers the run button again.
            Assert.Contains("LCCommandUIManager/runButton_Single [shown]", run.DropBlock("LCActionBlocks[0]").Screen());
        }

        /// <summary>
        /// The two Forwards use 2 of the 5 allowed commands.
        /// </summary>
        [Fact]
        public void AProgramOfBlocksWalksTheAstronautToTheGoalAndItsStarsAndTheDifficultyChosenOnTheResultSliderAreSent()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            PutForwardBlocksInTheFirstHourOfCodeMission(run);
            Assert.Contains("commandsLimitText: 2/5", run.Screen());
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30");
            string screen = run.Screen();
            // Before any choice the difficulty slider reads "?".
            Assert.Contains("ResultPanel/stars2 [shown]", screen);
            Assert.Contains("stepsCountText: 2", screen);
            Assert.Contains("ResultPanel/slideText: ?", screen);

            // Pressing and releasing the scrollbar at x 40 sets the slider to Hard.
            Assert.Contains("ResultPanel/slideText: Hard", run.Do("down ResultPanel.difficultyScrollbar 40 0").Do("up ResultPanel.difficultyScrollbar 40 0").Screen());
            // Main menu returns to the mission list, where the played mission shows two stars.
            screen = run.Do("click ResultPanel.OnClickMainMenuButton").WaitFor("== scene: LearningCenterLevel", 60);
            Assert.Contains("missionPanelPrefab_Single(Clone)/stars2 [shown]", run.Do("sec 3").Screen());
            // The first sent result carries the chosen difficulty in lower case ("hard") and the
            // status complete.
            JsonElement sent = PlayerRun.Sent(server, "results")[0];
            Assert.Equal("hard", sent.GetProperty("difficulty").GetString());
            Assert.Equal("complete", sent.GetProperty("status").GetString());
        }

        [Fact]
        public void WithTheCameraTheARViewShowsTheStageOnTheMarkerAndGoesBackToTheNormalView()
        {
            using PlayerRun run = new PlayerRun(cameraAllowed: true);
            // Zero blocks: only the tutorial is played.
            PutForwardBlocksInTheFirstHourOfCodeMission(run, 0);
            // The AR button shows the camera view, and the stage stays hidden while no marker is
            // found.
            string screen = run.Do("click SingleModeGameSceneManager.OnARBtnClick").Do("sec 2").Screen();
            Assert.Contains("LCARModeManager/vuforiaCam [shown]", screen);
            Assert.DoesNotContain("gameBase [shown]", screen);

            // A found marker shows the stage on the image target, and a lost one hides it.
            Assert.Contains("LCARModeManager/imageTarget/gameBase [shown]", run.Do("marker LCARModeManager.imageTarget found").Screen());
            Assert.DoesNotContain("gameBase [shown]", run.Do("marker LCARModeManager.imageTarget lost").Screen());

            // A second press of the AR button returns to the perspective camera.
            screen = run.Do("click SingleModeGameSceneManager.OnARBtnClick").Do("sec 2").Screen();
            Assert.Contains("LCARModeManager/perspectiveCamera [shown]", screen);
            Assert.DoesNotContain("vuforiaCam [shown]", screen);
        }

        [Fact]
        public void AFunctionFilledInItsPanelIsCalledFromTheProgramAndPlaysToTheGoal()
        {
            using PlayerRun run = new PlayerRun();
            // The first mission is won and Next opens the second. Pressing and releasing the
            // function block opens its panel.
            PutForwardBlocksInTheFirstHourOfCodeMission(run);
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30").Do("click ResultPanel.OnClickNextButton").Do("sec 5")
                .Do("down FunctionActionBlock[0]").Do("up FunctionActionBlock[0]").Do("sec 1");
            // Two directional blocks go into the function panel's collider, not the main panel.
            for (int i = 0; i < 2; i++)
                run.Do("down DirectionalBlock(Clone)").Do("enter LCActionBlocksAnswer[0] LCCommandManager.functionOnePanelBaseCollider").Do("up DirectionalBlock(Clone)");
            // After closing, the function reports 2 blocks, and no directional block is on the
            // main panel.
            string screen = run.Do("click LCCommandManager.OnCloseFunctionOnePanelBtnClick").Do("sec 1").Screen();
            Assert.Contains("LCCommandUIManager/functionOneLimitText: 2", screen);
            Assert.DoesNotContain("mainPanel/DirectionalAnswerBlock(Clone)", screen);

            // Forward, Collect (the crystal), then the function's two Forwards to the goal; each dragged below the blocks before it.
            foreach (string block in new[] { "DirectionalBlock(Clone)", "ActionsBlock(Clone)", "FunctionActionBlock[0]" })
                run.Do("down " + block).Do("drag " + block + " 960 0").Do("enter LCActionBlocksAnswer[0] LCCommandManager.mainPanelBaseCollider").Do("up " + block + " 960 0");
            // The program collects the crystal (1/1) and wins two stars.
            screen = run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30").Screen();
            Assert.Contains("ResultPanel/crystalText: 1/1", screen);
            Assert.Contains("ResultPanel/stars2 [shown]", screen);
        }

        [Fact]
        public void TheDeveloperListAsksWithTheSessionsTokenAndOpensAQuestionInDeveloperMode()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using HttpClient client = new HttpClient();
            // With no token, the server's reply body contains code 401.
            Assert.Contains("\"code\":401", client.PostAsync(server.Url + "/api/privateUse/getAllQuestions", new StringContent("")).Result.Content.ReadAsStringAsync().Result);

            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            // Developer mode, opened after a mission is selected, lists question files including
            // question_201.json.
            string screen = run.Do("click VerifyAppData.OnHourOfCodeProgramBtnClick").Do("sec 1").Do("click SelectQuestionPanelBase.OnSelectBtnClick")
                .Do("click LevelDeveloperMode.LoadDeveloperMode").Do("sec 1").Screen();
            Assert.Contains("buttonParent/levelButton(Clone)/questionName: question_201.json", screen);

            // The button clone at index 7 opens a single-mode AR scene at Mission 000, with no
            // commands used out of 5.
            screen = run.Do("click levelButton(Clone)[7]").Do("sec 5").Screen();
            Assert.StartsWith("== scene: ARGameMode_Single_", screen);
            Assert.Contains("SingleModeGameSceneUIManager/missionNumberText: Mission 000", screen);
            Assert.Contains("commandsLimitText: 0/5", screen);
        }

        [Fact]
        public void ALoopIsSentWithItsCountAndChildAndAnIfWithItsCondition()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            // The first mission is won and Next opens the second, which offers loop and if blocks.
            PutForwardBlocksInTheFirstHourOfCodeMission(run);
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30")
                .Do("click ResultPanel.OnClickNextButton").Do("sec 5");

            // The directional block enters the main panel and then the loop's answer block, so it
            // is nested in the loop. The loop count is 3, and the if gets condition 4.
            run.Do("down LoopBlock(Clone)")
                .Do("enter LoopAnswerBlock(Clone) LCCommandManager.mainPanelBaseCollider")
                .Do("up LoopBlock(Clone)")
                .Do("click LCLoopActionBlock.SetLoopCount 3")
                .Do("down DirectionalBlock(Clone)")
                .Do("enter DirectionalAnswerBlock(Clone) LCCommandManager.mainPanelBaseCollider")
                .Do("enter DirectionalAnswerBlock(Clone) LoopAnswerBlock(Clone)")
                .Do("up DirectionalBlock(Clone)")
                .Do("down IfBlock(Clone)")
                .Do("enter IfAnswerBlock(Clone) LCCommandManager.mainPanelBaseCollider")
                .Do("up IfBlock(Clone)")
                .Do("click LCIfActionBlock.SetCondition 4");
            // Each of the three blocks dropped counts, the nested one included, out of a limit of
            // 6.
            Assert.Contains("commandsLimitText: 3/6", run.Screen());
            // The final Screen waits for the player to print, so everything typed before it is
            // handled before the results are read.
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30")
                .Do("click ResultPanel.OnClickMainMenuButton").Do("sec 3").Screen();

            JsonElement results = PlayerRun.Sent(server, "results");
            // Single throws unless exactly one result has questionId 202; its first trial's answer
            // is checked.
            JsonElement[] answer = results.EnumerateArray().Single(r => r.GetProperty("questionId").GetInt32() == 202)
                .GetProperty("trialsList")[0].GetProperty("answer").EnumerateArray().ToArray();
            // Action 10 carries count 3 and one child of action 7; action 11 carries condition 4.
            JsonElement loop = answer.Single(a => a.GetProperty("actionId").GetInt32() == 10);
            Assert.Equal(3, loop.GetProperty("count").GetInt32());
            Assert.Equal(7, loop.GetProperty("child").EnumerateArray().Single().GetProperty("actionId").GetInt32());
            Assert.Equal(4, answer.Single(a => a.GetProperty("actionId").GetInt32() == 11).GetProperty("condition").GetInt32());
        }

        [Fact]
        public void AProgramOneTileShortGetsNoResultAndQuittingSendsItAsIncompleteWithNoStars()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            // One Forward leaves the astronaut a tile short.
            PutForwardBlocksInTheFirstHourOfCodeMission(run, 1);
            // The run ends without a result panel.
            Assert.DoesNotContain("ResultPanel/resultPanel [shown]", run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30").Screen());
            // Quitting and confirming returns to the mission list.
            run.Do("click SingleModeGameSceneManager.OnQuitBtnClick")
                .Do("click SingleModeGameSceneManager.OnConfirmLeaveGameBtnClick").Do("sec 3");
            string screen = run.Screen();
            Assert.StartsWith("== scene: LearningCenterLevel", screen);
            // The mission list shows no stars for this mission.
            Assert.DoesNotContain("missionPanelPrefab_Single(Clone)/stars0 [shown]", screen);

            // Exactly one result is sent, and it is marked incomplete.
            JsonElement result = PlayerRun.Sent(server, "results").EnumerateArray().Single();
            Assert.Equal("incomplete", result.GetProperty("status").GetString());
        }

        [Fact]
        public void TheOlderStagePlaysTheMissionLastChosenAndSendsItsTrialsOnLeaving()
        {
            int port = Player.GameServerProcess.FreePort();
            using Player.GameServerProcess server = new Player.GameServerProcess(port);
            // Both runs share this folder, so the older scene can read the mission the first run
            // selected.
            string dataDir = PlayerRun.NewDataDir();
            // Logs in, selects the first Hour of Code mission and reads the screen, so that all of
            // it is handled before the player is disposed.
            using (PlayerRun run = new PlayerRun(dataDir, server.Url))
                AccountTests.LogIn(run, "student123").Do("sec 3").Do("click VerifyAppData.OnHourOfCodeProgramBtnClick").Do("sec 2").Do("click SelectQuestionPanelBase.OnSelectBtnClick").Screen();

            using PlayerRun older = new PlayerRun(dataDir, server.Url, scene: "LevelMap");
            // The older LevelMap scene is started by name, and GoToARScene opens the stage.
            older.Do("click LevelMapManagerOld.GoToARScene").Do("sec 3");
            // The older scene uses its own names: ForwardBlock dropped on
            // CommandManager.mainPanel.
            for (int i = 0; i < 2; i++)
                older.Do("down ForwardBlock").Do("enter ActionBlocksAnswer[0] CommandManager.mainPanel").Do("up ForwardBlock");
            // Two Forwards finish the stage in ARMode with two stars.
            string screen = older.Do("click CommandManager.RunCommands").Do("sec 20").Screen();
            Assert.StartsWith("== scene: ARMode", screen);
            Assert.Contains("ResultPanel/stars2 [shown]", screen);

            // Leaving sends the trials; Screen waits until the leave is handled.
            older.Do("click StageResult.LeaveGameButton").Do("sec 3").Screen();
            JsonElement result = PlayerRun.Sent(server, "results").EnumerateArray().Single();
            // The one result is for question 289, complete, and its first trial is two blocks of
            // action 7.
            Assert.Equal(289, result.GetProperty("questionId").GetInt32());
            Assert.Equal("complete", result.GetProperty("status").GetString());
            JsonElement[] answer = result.GetProperty("trialsList")[0].GetProperty("answer").EnumerateArray().ToArray();
            Assert.Equal(new[] { 7, 7 }, answer.Select(block => block.GetProperty("actionId").GetInt32()));
        }
    }
}
