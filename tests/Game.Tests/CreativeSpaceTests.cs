using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    public class CreativeSpaceTests
    {
        [Fact]
        public void APlayedCreativeSpaceMissionEndsAtItsGoalAndTheAnswerGoesToTheServer()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, configSet: "Classroom Production");
            run.Do("click ClassroomManager.OnCreativeSpaceBtnClick").Do("sec 3")
                .Do("click SelectCreativeLevelInfo.OnSelectLevelBtnClick").Do("sec 2")
                .Do("click CreativeSpaceQuestionDetailPanelManager.OnPlayBtnClick").Do("sec 5");
            for (int i = 0; i < 2; i++)
                run.Do("down DirectionalBlock(Clone)")
                    .Do("enter LCActionBlocksAnswer[" + i + "] LCCommandManager.mainPanelBaseCollider")
                    .Do("up DirectionalBlock(Clone)");
            string screen = run.Do("click CSCodingGameManager.OnRunCommandBtnClick").Do("sec 20").Screen();
            Assert.StartsWith("== scene: ARGameMode_CreativeSpace", screen);
            Assert.Contains("missionCompletedTitleText: Mission completed", screen);

            using HttpClient client = new HttpClient();
            JsonElement play = JsonDocument.Parse(client.GetStringAsync(server.Url + "/control/results").Result).RootElement.GetProperty("plays").EnumerateArray().Single();
            Assert.Equal("complete", play.GetProperty("status").GetString());
            Assert.Equal(2, play.GetProperty("trialsList")[0].GetProperty("answer").GetArrayLength());
        }

        [Fact]
        public void AMissionBuiltInTheEditorIsCheckedForAReachableGoalAndUploaded()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, configSet: "Classroom Production");
            run.Do("click ClassroomManager.OnCreativeSpaceBtnClick").Do("sec 3").Do("click ClassroomSelectLevelManager.OnCreativeSpaceBtnClick").Do("sec 3")
                .Do("click CreativeSpaceSceneManager.OnBuildYourMissionStaetBtnClick").Do("sec 1");
            // The start on the corner tile (5,5), obstacles on (6,5) and (7,5); the second moved to (5,6), walling the start in.
            foreach (string type in new[] { "StartPoint", "Obstacle", "Obstacle" }) run.Do("click Button_Create" + type).Do("click confirmBtn");
            run.Do("click CSAdditionalObjectBehaviour[2]").Do("down CSTileBehaviour[7]").Do("drag CSTileBehaviour[7]").Do("up CSTileBehaviour[7]").Do("click confirmBtn")
                .Do("click Button_CreateEndPoint").Do("click confirmBtn");
            string screen = run.Do("click CreativeSpaceMapCreationManager.OnCreateFinishBtnClick").Do("sec 4").Screen();
            Assert.Contains("CSMapEditingSceneUIManager/invalidSetupOverlayObj [shown]", screen);
            Assert.DoesNotContain("CSMapCreatorInfoInputPanelManager [shown]", screen);

            run.Do("click invalidSetupConfirmBtn").Do("click CSAdditionalObjectBehaviour[3]").Do("click removeBtn")
                .Do("click CreativeSpaceMapCreationManager.OnCreateFinishBtnClick").Do("sec 4");
            screen = run.Do("type nameInputField Amy").Do("click CSMapCreatorInfoInputPanelManager.OnCreateBtnClick").Do("sec 6").Screen();
            Assert.Contains("CreativeSpaceQuestionDetailPanelManager [shown]", screen);
            using HttpClient client = new HttpClient();
            JsonElement mission = JsonDocument.Parse(client.GetStringAsync(server.Url + "/control/results").Result).RootElement.GetProperty("missions")[0];
            Assert.Equal("1", mission.GetProperty("traps").GetString());
            Assert.Contains("playLinkUrlTxt: https://creativespace.example/?qid=" + mission.GetProperty("uniqueId").GetString(), screen);
        }
    }
}
