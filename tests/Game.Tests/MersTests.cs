/*
 * Tests the game run with the Mers config set, which PlayerRun passes to the player with --set.
 * They cover refusing a login, the first-login gender and nickname form, a planets stage and the
 * older multiplayer room. ServerWithMersAccess grants access by writing mersAccess into the two
 * students' fields in a server copy. The guest test uses a plain server that holds only the
 * shipped data. Each test creates its own server and players and disposes them.
 */
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    public class MersTests
    {
        /// <summary>
        /// The config-set name contains spaces; PlayerRun wraps it in quotes on the command line.
        /// </summary>
        const string Mers = "Modern Publisher Production";

        // The licence is passed by the test alone: its own copy of the stand-in gives the students MERS access.
        static Player.GameServerProcess ServerWithMersAccess(string firstStudentsFields = "{\"mersAccess\":true}") =>
            PlayerRun.ServerWithAccounts("{\"student\":" + firstStudentsFields + ",\"student2\":{\"mersAccess\":true}}");

        /// <summary>
        /// Fills both login fields and presses LoginManager's button. This is the Mers login
        /// screen, unlike the LCLoginManager path in MultiplayerTests.
        /// </summary>
        static PlayerRun LogIn(PlayerRun run, string username, string password) =>
            run.Do("type usernameField " + username).Do("type passwordField " + password).Do("click LoginManager.OnLoginBtnClick");

        [Fact]
        public void AGuestsSessionMeansNothingToMersAndAMersLoginWithTheRightPasswordIsRefusedForWantOfAccess()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            // Both runs share this folder, so whatever the guest session leaves there is present
            // when the Mers run starts.
            string dataDir = PlayerRun.NewDataDir();
            // The using block disposes the guest player before the Mers player starts, so the
            // folder is never used by two processes at once.
            using (PlayerRun guest = new PlayerRun(dataDir, server.Url))
                Assert.StartsWith("== scene: LearningCenterLevel", guest.Do("click VerifyAppData.OnHourOfCodeProgramBtnClick").Screen());
            using PlayerRun run = new PlayerRun(dataDir, server.Url, Mers);
            // Despite the guest session left in the folder, the Mers start opens on the login
            // scene.
            Assert.StartsWith("== scene: login", run.Screen());
            // A wrong password shows the incorrect-login message.
            string screen = run.Do("type usernameField student").Do("type passwordField wrong").Do("click LoginManager.OnLoginBtnClick").Screen();
            Assert.Contains("LoginManager/incorrectLoginMessage [shown]", screen);

            // Only the password is retyped; the username typed before stays. The scene stays on
            // login with the no-access panel and without the incorrect message, which separates
            // missing access from a wrong password.
            screen = run.Do("type passwordField student123").Do("click LoginManager.OnLoginBtnClick").Screen();
            Assert.StartsWith("== scene: login", screen);
            Assert.Contains("LoginManager/noMersAccessPanel [shown]", screen);
            Assert.DoesNotContain("incorrectLoginMessage [shown]", screen);
        }

        [Fact]
        public void BehindTheLicenceAFirstLoginWithNoGenderAsksForGenderAndANicknameThatCannotBeBlank()
        {
            using Player.GameServerProcess server = ServerWithMersAccess("{\"mersAccess\":true,\"gender\":\"\"}");
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, configSet: Mers);
            // With no gender stored, logging in shows the gender chooser instead of moving on.
            Assert.Contains("LoginManager/chooseGenderUI [shown]", LogIn(run, "student", "student123").Screen());
            // Confirming with the nickname field empty gives the blank-nickname error.
            Assert.Contains("LoginManager/errorMessage: Nickname cannot be blank", run.Do("click LoginManager.ConfirmGenderAndNickname").Screen());

            // With a gender picked and a nickname typed, confirming opens the level map under that
            // name.
            string screen = run.Do("click LoginManager.ChooseFemale").Do("type nicknameField Amelia").Do("click LoginManager.ConfirmGenderAndNickname").Screen();
            Assert.StartsWith("== scene: LevelMap", screen);
            Assert.Contains("LevelMapManagerOld/userName: Amelia", screen);
        }

        [Fact]
        public void BehindTheLicenceAPlanetsStageIsPlayedToItsResultAndNextOpensTheFollowingStage()
        {
            using Player.GameServerProcess server = ServerWithMersAccess();
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, configSet: Mers);
            // Logging in lands on the level map, and its list includes Planet One.
            string screen = LogIn(run, "student", "student123").Screen();
            Assert.StartsWith("== scene: LevelMap", screen);
            Assert.Contains("levelPrefab(Clone)/levelName: Planet One", screen);

            // Two taps close one tip, because the first ends its typing; selecting a level then
            // opens the stage map. There the tutorial arrow shows and the stage on this path is
            // locked.
            screen = run.Do("click TutorialManager.CloseTutorialPanel").Do("click TutorialManager.CloseTutorialPanel").Do("click LevelObject.SelectLevel").Screen();
            Assert.StartsWith("== scene: StageMap", screen);
            Assert.Contains("StageMapTutorial/tutorialArrow [shown]", screen);
            Assert.Contains("levelOneStageContainer1/stageObjectsParent/stage1/lockImage [shown]", screen);

            // The stage under container 0 is picked and started.
            run.Do("click levelOneStageContainer0/stageObjectsParent/stage1/stageImage").Do("click LevelMapManager.GoToGame");
            for (int i = 0; i < 2; i++)
                run.DropBlock("LCActionBlocks[0]");
            // This screen's run handler is clicked directly. The 30 seconds let the program play
            // to its result.
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30");
            screen = run.Screen();
            // Two Forwards earn the two-star image.
            Assert.Contains("ResultPanel/stars2 [shown]", screen);

            // Next returns to the stage map with Mission 2 described and the played stage showing
            // two stars.
            screen = run.Do("click ResultPanel.OnClickNextButton").Screen();
            Assert.StartsWith("== scene: StageMap", screen);
            Assert.Contains("StageDescriptionPanel/stageNumText: Mission 2", screen);
            Assert.Contains("stage1/stars2 [shown]", screen);
            // Sent reads the server's list of results the game has posted; the first entry must be
            // complete.
            JsonElement sent = PlayerRun.Sent(server, "results")[0];
            Assert.Equal("complete", sent.GetProperty("status").GetString());
        }

        [Fact]
        public void TheOlderListsRoomFillsFromTheSocketAndOnlyItsHostStartsTheRoundOnceItIsFull()
        {
            using Player.GameServerProcess server = ServerWithMersAccess();
            // The invitation is posted before anyone logs in; both players still see its panel
            // once logged in.
            MultiplayerTests.Control(server, "/control/invite", "{\"questionId\":4,\"players\":2}");
            using PlayerRun amy = LogIn(new PlayerRun(serverUrl: server.Url, configSet: Mers), "student", "student123");
            using PlayerRun ben = LogIn(new PlayerRun(serverUrl: server.Url, configSet: Mers), "student2", "student234");
            // WaitFor keeps advancing game time, because the invitation reaches the players in
            // real time.
            foreach (PlayerRun run in new[] { amy, ben }) run.WaitFor("invitePanel [shown]");

            // Amy enters room 1 and waits until the waiting room shows.
            amy.Do("click LevelMapManagerOld.ChooseCollaborationPlanets").Do("click LevelMapManagerOld.EnterRoom 1").WaitFor("LevelMapManagerOld/waitingRoom [shown]");
            // WaitFor returns its last screen rather than failing when three seconds pass. So
            // still being on LevelMap means starting with one player was refused.
            Assert.StartsWith("== scene: LevelMap", amy.Do("click startGameButton").WaitFor("== scene: ARGameMode", 3));
            // Ben enters the same room.
            ben.Do("click LevelMapManagerOld.ChooseCollaborationPlanets").Do("click LevelMapManagerOld.EnterRoom 1");
            // Amy's player list gets Ben's name while she waits, with Amy at index 0 and Ben at
            // index 1.
            string screen = amy.WaitFor("playerList1/playerName: Ben Student");
            Assert.Contains("LevelMapManagerOld/waitingRoom/playerList/playerList0/playerName: Amy Student", screen);
            Assert.Contains("LevelMapManagerOld/waitingRoom/playerList/playerList1/playerName: Ben Student", screen);
            // Ben's start press, with the room full, leaves him on the level map as well.
            Assert.StartsWith("== scene: LevelMap", ben.Do("click startGameButton").WaitFor("== scene: ARGameMode", 3));

            // Amy's start press takes both players into the collaboration scene. Both show Ben as
            // the second result name.
            amy.Do("click startGameButton");
            foreach (PlayerRun run in new[] { amy, ben })
                Assert.Contains("LCMultiplayerManager/resultPlayerNames1: Ben Student", run.WaitFor("== scene: ARGameMode_Collaboration"));
        }
    }
}
