using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    public class MersTests
    {
        const string Mers = "Modern Publisher Production";

        // The licence is passed by the test alone: a session of an account logged in on the stand-in, kept where the game keeps its token.
        static string LoggedIn(Player.GameServerProcess server, string username, string password)
        {
            using HttpClient client = new HttpClient();
            string login = client.PostAsync(server.Url + "/api/user/login", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["username"] = username, ["password"] = password, ["loginType"] = "cmpass" })).Result.Content.ReadAsStringAsync().Result;
            string dataDir = PlayerRun.NewDataDir();
            Directory.CreateDirectory(dataDir);
            File.WriteAllText(Path.Combine(dataDir, "PlayerPrefs.json"), JsonSerializer.Serialize(new Dictionary<string, object>
                { ["USER_TOKEN"] = new { Key = "string", Value = JsonDocument.Parse(login).RootElement.GetProperty("result").GetProperty("userToken").GetString() } }));
            return dataDir;
        }

        [Fact]
        public void AMersLoginWithTheRightPasswordIsRefusedForWantOfMersAccess()
        {
            using PlayerRun run = new PlayerRun(configSet: Mers);
            string screen = run.Do("type usernameField student").Do("type passwordField wrong").Do("click LoginManager.OnLoginBtnClick").Screen();
            Assert.Contains("LoginManager/incorrectLoginMessage [shown]", screen);

            screen = run.Do("type passwordField student123").Do("click LoginManager.OnLoginBtnClick").Screen();
            Assert.StartsWith("== scene: login", screen);
            Assert.Contains("LoginManager/noMersAccessPanel [shown]", screen);
            Assert.DoesNotContain("incorrectLoginMessage [shown]", screen);
        }

        [Fact]
        public void BehindTheLicenceAPlanetsStageIsPlayedToItsResultAndNextOpensTheFollowingStage()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(LoggedIn(server, "student", "student123"), server.Url, Mers);
            string screen = run.Screen();
            Assert.StartsWith("== scene: LevelMap", screen);
            Assert.Contains("levelPrefab(Clone)/levelName: Planet One", screen);

            screen = run.Do("click TutorialManager.CloseTutorialPanel").Do("click TutorialManager.CloseTutorialPanel").Do("click LevelObject.SelectLevel").Screen();
            Assert.StartsWith("== scene: StageMap", screen);
            Assert.Contains("StageMapTutorial/tutorialArrow [shown]", screen);
            Assert.Contains("levelOneStageContainer1/stageObjectsParent/stage1/lockImage [shown]", screen);

            run.Do("click levelOneStageContainer0/stageObjectsParent/stage1/stageImage").Do("click LevelMapManager.GoToGame");
            for (int i = 0; i < 2; i++)
                run.Do("down LCActionBlocks[0]").Do("enter LCActionBlocksAnswer[0] LCCommandManager.mainPanelBaseCollider").Do("up LCActionBlocks[0]");
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30");
            screen = run.Screen();
            Assert.Contains("ResultPanel/stars2 [shown]", screen);

            screen = run.Do("click ResultPanel.OnClickNextButton").Screen();
            Assert.StartsWith("== scene: StageMap", screen);
            Assert.Contains("StageDescriptionPanel/stageNumText: Mission 2", screen);
            Assert.Contains("stage1/stars2 [shown]", screen);
            JsonElement sent = PlayerRun.Sent(server, "results")[0];
            Assert.Equal("complete", sent.GetProperty("status").GetString());
        }

        [Fact]
        public void TheOlderListsRoomFillsFromTheSocketAndOnlyItsHostStartsTheRoundOnceItIsFull()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            MultiplayerTests.Control(server, "/control/invite", "{\"questionId\":4,\"players\":2}");
            using PlayerRun amy = new PlayerRun(LoggedIn(server, "student", "student123"), server.Url, Mers);
            using PlayerRun ben = new PlayerRun(LoggedIn(server, "student2", "student234"), server.Url, Mers);
            foreach (PlayerRun run in new[] { amy, ben }) run.WaitFor("invitePanel [shown]");

            amy.Do("click LevelMapManagerOld.ChooseCollaborationPlanets").Do("click LevelMapManagerOld.EnterRoom 1").WaitFor("LevelMapManagerOld/waitingRoom [shown]");
            Assert.StartsWith("== scene: LevelMap", amy.Do("click startGameButton").WaitFor("== scene: ARGameMode", 3));
            ben.Do("click LevelMapManagerOld.ChooseCollaborationPlanets").Do("click LevelMapManagerOld.EnterRoom 1");
            string screen = amy.WaitFor("playerList1/playerName: Ben Student");
            Assert.Contains("LevelMapManagerOld/playerList/playerList0/playerName: Amy Student", screen);
            Assert.Contains("LevelMapManagerOld/playerList/playerList1/playerName: Ben Student", screen);
            Assert.StartsWith("== scene: LevelMap", ben.Do("click startGameButton").WaitFor("== scene: ARGameMode", 3));

            amy.Do("click startGameButton");
            foreach (PlayerRun run in new[] { amy, ben })
                Assert.Contains("LCMultiplayerManager/resultPlayerNames1: Ben Student", run.WaitFor("== scene: ARGameMode_Collaboration"));
        }
    }
}
