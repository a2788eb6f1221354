using Xunit;

namespace Game.Tests
{
    public class StageTests
    {
        [Fact]
        public void AProgramOfBlocksWalksTheAstronautToTheGoalAndTheStarsGoToTheServer()
        {
            using PlayerRun run = new PlayerRun();
            run.Do("click VerifyAppData.OnHourOfCodeProgramBtnClick")
                .Do("click SelectQuestionPanelBase.OnSelectBtnClick")
                .Do("click LearningCenterLevelManager.OnClickStageDescriptionPlayButton")
                .Do("sec 2");
            for (int i = 0; i < 2; i++)
                run.Do("down LCActionBlocks[0]")
                    .Do("enter LCActionBlocksAnswer[0] LCCommandManager.mainPanelBaseCollider")
                    .Do("up LCActionBlocks[0]");
            string screen = run.Screen();
            Assert.StartsWith("== scene: ARGameMode_Single_", screen);
            Assert.Contains("commandsLimitText: 2/5", screen);

            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 10")
                .Do("enter LCPlayerController[0] endPoint").Do("sec 20");
            screen = run.Screen();
            Assert.Contains("ResultPanel/resultPanel [shown]", screen);
            Assert.Contains("ResultPanel/stars2 [shown]", screen);
            Assert.Contains("stepsCountText: 2", screen);

            run.Do("click ResultPanel.OnClickMainMenuButton").Do("sec 3");
            screen = run.Screen();
            Assert.StartsWith("== scene: LearningCenterLevel", screen);
            Assert.Contains("missionPanelPrefab_Single(Clone)/stars2 [shown]", screen);
        }
    }
}
