using System.Net.Http;
using System.Text;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    public class ClassroomTests
    {
        [Fact]
        public void TheClassroomScreenIsPairedByScanningItsQrCodeWithATeachersPhone()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, configSet: "Classroom Production");
            Assert.StartsWith("== scene: Classroom", run.Screen());
            run.Do("click ClassroomModeCommonUIObjectManager.OnPairAccountBtnClick");

            using HttpClient client = new HttpClient();
            string code = null;
            for (int i = 0; i < 100 && code == null; i++)
            {
                run.Do("sec 0.2").Screen();
                JsonElement codes = JsonDocument.Parse(client.GetStringAsync(server.Url + "/control/results").Result).RootElement.GetProperty("qrCodes");
                if (codes.GetArrayLength() > 0) code = codes[0].GetString();
            }
            Assert.NotNull(code);
            string login = client.PostAsync(server.Url + "/api/user/login", new FormUrlEncodedContent(new[] {
                new System.Collections.Generic.KeyValuePair<string, string>("username", "teacher"),
                new System.Collections.Generic.KeyValuePair<string, string>("password", "teacher123") })).Result.Content.ReadAsStringAsync().Result;
            string token = JsonDocument.Parse(login).RootElement.GetProperty("result").GetProperty("userToken").GetString();
            client.PostAsync(server.Url + "/api/classroom/auth/scanCode", new StringContent(
                JsonSerializer.Serialize(new { content = code, token = token }), Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

            string screen = run.WaitFor("buttonDisplayNameText: Tom Teacher");
            Assert.Contains("ClassroomModeCommonUIObjectManager/buttonDisplayNameText: Tom Teacher", screen);
        }

        [Fact]
        public void ATextbookMissionIsPlayedAndTheGameReturnsToTheSamePageOfTheBook()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, configSet: "Classroom Production");
            run.Do("click ClassroomManager.OnInteractiveClassroomBtnClick").Do("sec 3")
                .Do("click ChapterInfo.OnLeftBookBtnClick").Do("sec 3")
                .Do("click TextbookEditModeController.OnNextPageBtnClick")
                .Do("click TextbookEditModeController.OnMissionBtnClick")
                .Do("click MissionButtonController.OnMissionBtnClick").Do("sec 1")
                .Do("click TextbookEditModeController.OnStageDescPanelStartBtnClick").Do("sec 5");
            for (int i = 0; i < 2; i++)
                run.Do("down LCActionBlocks[0]").Do("enter LCActionBlocksAnswer[0] LCCommandManager.mainPanelBaseCollider").Do("up LCActionBlocks[0]");
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30");
            Assert.StartsWith("== scene: ARGameMode_Single_InteractiveLesson", run.Screen());

            string screen = run.Do("click ResultPanel.OnClickMainMenuButton").Do("sec 5").Screen();
            Assert.StartsWith("== scene: InteractiveLessons", screen);
            Assert.Contains("pageControllerSlideNumTxt: Il slide 2 / 3", screen);
            using HttpClient client = new HttpClient();
            JsonElement result = JsonDocument.Parse(client.GetStringAsync(server.Url + "/control/results").Result).RootElement.GetProperty("classroomResults")[0];
            Assert.Equal("mq-1", result.GetProperty("questionId").GetString());
            Assert.Equal("complete", result.GetProperty("status").GetString());
        }

        [Fact]
        public void ATextbooksTwoPlayerMissionOpensTheSharedScreenGame()
        {
            using PlayerRun run = new PlayerRun(configSet: "Classroom Production");
            string screen = run.Do("click ClassroomManager.OnInteractiveClassroomBtnClick").Do("sec 3").Screen();
            Assert.Contains("lessonButtonPrefab(Clone)/lessonBtnTxt: Loops", screen);
            Assert.Contains("lessonButtonPrefab(Clone)/lockIcon [shown]", screen);

            run.Do("click ChapterInfo.OnLeftBookBtnClick").Do("sec 3").Do("click TextbookEditModeController.OnNextPageBtnClick")
                .Do("click TextbookEditModeController.OnMissionBtnClick").Do("click missionPrefab(Clone)[1]").Do("sec 1")
                .Do("click TextbookEditModeController.OnStageDescPanelStartBtnClick").Do("sec 5");
            Assert.StartsWith("== scene: ARGameMode_ClassroomCollab", run.Screen());
        }

        [Fact]
        public void TwoStudentsJoinTheSharedScreenAndTheirProgramsRunTogetherToTheTeamResult()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, configSet: "Classroom Production");
            run.Do("click ClassroomManager.OnCollaborationLessonsBtnClick").Do("sec 1")
                .Do("click ClassroomCollabPlayModeButtonController.OnPlayModeBtnClick")
                .Do("click ClassroomCollabQuestionSelectionPanelManager.OnDifficultyBtnClick 1")
                .Do("click ClassroomCollabQuestionSelectionPanelManager.OnNextBtnClick").Do("sec 5");
            for (int student = 0; student < 2; student++)
            {
                string manager = "ClassroomCommandManager" + student;
                run.Do("down " + manager + "/joinBtnContainer/joinBtn").Do("sec 1.5");
                for (int i = 0; i < 2; i++)
                    run.Do("down " + manager + "/uiManager/answerBlockContainer/DirectionalBlock(Clone)")
                        .Do("enter " + manager + "/uiManager/answerBlockAnswerContainer/DirectionalAnswerBlock(Clone) " + manager + "/MainCommandsParent")
                        .Do("up " + manager + "/uiManager/answerBlockContainer/DirectionalBlock(Clone)");
            }
            run.Do("click ClassroomCommandManager0.OnClassroomModeReadyBtnClick")
                .Do("click ClassroomCommandManager1.OnClassroomModeReadyBtnClick").Do("sec 30");
            Assert.Contains("ClassroomCollaborationResultPanelBehaviour/missionSuccessTitleText: Mission success", run.Screen());

            Assert.StartsWith("== scene: Classroom", run.Do("click ResultPanel.OnClickMainMenuButton").Do("sec 3").Screen());
            using HttpClient client = new HttpClient();
            JsonElement result = JsonDocument.Parse(client.GetStringAsync(server.Url + "/control/results").Result).RootElement.GetProperty("classroomResults")[0];
            Assert.Equal("complete", result.GetProperty("status").GetString());
            Assert.Equal(2, result.GetProperty("trialsList").GetArrayLength());
        }

        [Fact]
        public void AQrCodeDrawnByTheGameReadsBackToItsText()
        {
            UnityEngine.Texture2D texture = GameManager.GetQRCodeTexture("https://example.invalid/play?qid=42", 256, 256);
            ZXing.Result read = new ZXing.BarcodeReader().Decode(texture.GetPixels32(), 256, 256);
            Assert.Equal("https://example.invalid/play?qid=42", read.Text);
        }
    }
}
