using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    public class StageTests
    {
        /// <summary>As a guest, opens the first Hour of Code mission (the goal two tiles ahead) and drags Forward blocks into the main panel.</summary>
        static void PutForwardBlocksInTheFirstHourOfCodeMission(PlayerRun run, int blocks = 2)
        {
            run.Do("click VerifyAppData.OnHourOfCodeProgramBtnClick")
                .Do("click SelectQuestionPanelBase.OnSelectBtnClick")
                .Do("click LearningCenterLevelManager.OnClickStageDescriptionPlayButton")
                .Do("sec 2");
            for (int i = 0; i < blocks; i++)
                run.Do("down LCActionBlocks[0]")
                    .Do("enter LCActionBlocksAnswer[0] LCCommandManager.mainPanelBaseCollider")
                    .Do("up LCActionBlocks[0]");
        }

        [Fact]
        public void AProgramOfBlocksWalksTheAstronautToTheGoalAndTheStarsGoToTheServer()
        {
            using PlayerRun run = new PlayerRun();
            PutForwardBlocksInTheFirstHourOfCodeMission(run);
            string screen = run.Screen();
            Assert.StartsWith("== scene: ARGameMode_Single_", screen);
            Assert.Contains("commandsLimitText: 2/5", screen);

            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30");
            screen = run.Screen();
            Assert.Contains("ResultPanel/resultPanel [shown]", screen);
            Assert.Contains("ResultPanel/stars2 [shown]", screen);
            Assert.Contains("stepsCountText: 2", screen);

            run.Do("click ResultPanel.OnClickMainMenuButton").Do("sec 3");
            screen = run.Screen();
            Assert.StartsWith("== scene: LearningCenterLevel", screen);
            Assert.Contains("missionPanelPrefab_Single(Clone)/stars2 [shown]", screen);
        }

        [Fact]
        public void TheDifficultyChosenOnTheResultSliderShowsAndIsSent()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            PutForwardBlocksInTheFirstHourOfCodeMission(run);
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30");
            Assert.Contains("ResultPanel/slideText: ?", run.Screen());

            Assert.Contains("ResultPanel/slideText: Hard", run.Do("down ResultPanel.difficultyScrollbar 40 0").Do("up ResultPanel.difficultyScrollbar 40 0").Screen());
            Assert.StartsWith("== scene: LearningCenterLevel", run.Do("click ResultPanel.OnClickMainMenuButton").Do("sec 3").Screen());
            using HttpClient client = new HttpClient();
            JsonElement sent = JsonDocument.Parse(client.GetStringAsync(server.Url + "/control/results").Result).RootElement.GetProperty("results")[0];
            Assert.Equal("hard", sent.GetProperty("difficulty").GetString());
        }

        [Fact]
        public void WithTheCameraTheARViewShowsTheStageOnTheMarkerAndGoesBackToTheNormalView()
        {
            using PlayerRun run = new PlayerRun(cameraAllowed: true);
            PutForwardBlocksInTheFirstHourOfCodeMission(run, 0);
            string screen = run.Do("click SingleModeGameSceneManager.OnARBtnClick").Do("sec 2").Screen();
            Assert.Contains("LCARModeManager/vuforiaCam [shown]", screen);
            Assert.DoesNotContain("gameBase [shown]", screen);

            Assert.Contains("LCARModeManager/imageTarget/gameBase [shown]", run.Do("marker LCARModeManager.imageTarget found").Screen());
            Assert.DoesNotContain("gameBase [shown]", run.Do("marker LCARModeManager.imageTarget lost").Screen());

            screen = run.Do("click SingleModeGameSceneManager.OnARBtnClick").Do("sec 2").Screen();
            Assert.Contains("LCARModeManager/perspectiveCamera [shown]", screen);
            Assert.DoesNotContain("vuforiaCam [shown]", screen);
        }

        [Fact]
        public void AFunctionFilledInItsPanelIsCalledFromTheProgramAndPlaysToTheGoal()
        {
            using PlayerRun run = new PlayerRun();
            PutForwardBlocksInTheFirstHourOfCodeMission(run);
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30").Do("click ResultPanel.OnClickNextButton").Do("sec 5")
                .Do("down FunctionActionBlock[0]").Do("up FunctionActionBlock[0]").Do("sec 1");
            for (int i = 0; i < 2; i++)
                run.Do("down DirectionalBlock(Clone)").Do("enter LCActionBlocksAnswer[0] LCCommandManager.functionOnePanelBaseCollider").Do("up DirectionalBlock(Clone)");
            string screen = run.Do("click LCCommandManager.OnCloseFunctionOnePanelBtnClick").Do("sec 1").Screen();
            Assert.Contains("LCCommandUIManager/functionOneLimitText: 2", screen);
            Assert.DoesNotContain("mainPanel/DirectionalAnswerBlock(Clone)", screen);

            // Forward, Collect (the crystal), then the function's two Forwards to the goal; dropped last block first.
            foreach (string block in new[] { "FunctionActionBlock[0]", "ActionsBlock(Clone)", "DirectionalBlock(Clone)" })
                run.Do("down " + block).Do("drag " + block).Do("enter LCActionBlocksAnswer[0] LCCommandManager.mainPanelBaseCollider").Do("up " + block);
            screen = run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30").Screen();
            Assert.Contains("ResultPanel/crystalText: 1/1", screen);
            Assert.Contains("ResultPanel/stars2 [shown]", screen);
        }

        [Fact]
        public void ALoopIsSentWithItsCountAndChildAndAnIfWithItsCondition()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            PutForwardBlocksInTheFirstHourOfCodeMission(run);
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30")
                .Do("click ResultPanel.OnClickNextButton").Do("sec 5");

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
            Assert.Contains("commandsLimitText: 3/6", run.Screen());
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30")
                .Do("click ResultPanel.OnClickMainMenuButton").Do("sec 3").Screen();

            using HttpClient client = new HttpClient();
            JsonElement results = JsonDocument.Parse(client.GetStringAsync(server.Url + "/control/results").Result).RootElement.GetProperty("results");
            JsonElement[] answer = results.EnumerateArray().Single(r => r.GetProperty("questionId").GetInt32() == 202)
                .GetProperty("trialsList")[0].GetProperty("answer").EnumerateArray().ToArray();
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
            PutForwardBlocksInTheFirstHourOfCodeMission(run, 1);
            Assert.DoesNotContain("ResultPanel/resultPanel [shown]", run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30").Screen());
            run.Do("click SingleModeGameSceneManager.OnQuitBtnClick")
                .Do("click SingleModeGameSceneManager.OnConfirmLeaveGameBtnClick").Do("sec 3");
            string screen = run.Screen();
            Assert.StartsWith("== scene: LearningCenterLevel", screen);
            Assert.DoesNotContain("missionPanelPrefab_Single(Clone)/stars0 [shown]", screen);

            using HttpClient client = new HttpClient();
            JsonElement result = JsonDocument.Parse(client.GetStringAsync(server.Url + "/control/results").Result).RootElement.GetProperty("results").EnumerateArray().Single();
            Assert.Equal("incomplete", result.GetProperty("status").GetString());
        }
    }
}
