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
    }
}
