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
            using HttpClient client = new HttpClient();
            // The licence is passed by the test alone: a session of an account logged in on the stand-in, kept where the game keeps its token.
            string login = client.PostAsync(server.Url + "/api/user/login", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["username"] = "student", ["password"] = "student123", ["loginType"] = "cmpass" })).Result.Content.ReadAsStringAsync().Result;
            string dataDir = PlayerRun.NewDataDir();
            Directory.CreateDirectory(dataDir);
            File.WriteAllText(Path.Combine(dataDir, "PlayerPrefs.json"), JsonSerializer.Serialize(new Dictionary<string, object>
                { ["USER_TOKEN"] = new { Key = "string", Value = JsonDocument.Parse(login).RootElement.GetProperty("result").GetProperty("userToken").GetString() } }));

            using PlayerRun run = new PlayerRun(dataDir, server.Url, Mers);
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
    }
}
