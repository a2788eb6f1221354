/*
 * Drives collaboration rounds in which one server serves two player processes. Control takes the
 * teacher's part by posting JSON to the server's /control endpoints. Each student logs in through
 * LCLoginManager and picks the full version. Everything that depends on the server or the other
 * player uses WaitFor, because those events arrive in real time, not at once.
 */
using System.Net.Http;
using System.Text;
using Xunit;

namespace Game.Tests
{
    public class MultiplayerTests
    {
        /// <summary>
        /// Blocks on the POST through .Result. EnsureSuccessStatusCode throws on a non-success
        /// status, so a refused control call fails the test.
        /// </summary>
        internal static void Control(Player.GameServerProcess server, string path, string json)
        {
            using HttpClient client = new HttpClient();
            client.PostAsync(server.Url + path, new StringContent(json, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// With dataDir null, PlayerRun makes a fresh folder. The caller owns the returned run and
        /// must dispose it.
        /// </summary>
        static PlayerRun LogInToTheLevelMap(Player.GameServerProcess server, string username, string password, string dataDir = null)
        {
            PlayerRun run = new PlayerRun(dataDir, server.Url);
            // Login through LCLoginManager, then the full version is chosen.
            run.Do("click LCLoginManager.OnOpenLoginPanelBtnClick").Do("type usernameField " + username)
                .Do("type passwordField " + password).Do("click LCLoginManager.OnLoginBtnClick")
                .Do("click VerifyAppData.OnFullVersionBtnClick");
            // The check ends the helper on LearningCenterLevel, so a failed login stops the test
            // here.
            Assert.StartsWith("== scene: LearningCenterLevel", run.Screen());
            return run;
        }

        [Fact]
        public void ATeachersInvitationLeadsThroughTheWaitingRoomIntoARoundThatBothStudentsPlay()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun amy = LogInToTheLevelMap(server, "student", "student123");
            using PlayerRun ben = LogInToTheLevelMap(server, "student2", "student234");

            // Invites the players to question 4 for two players.
            Control(server, "/control/invite", "{\"questionId\":4,\"players\":2}");
            foreach (PlayerRun run in new[] { amy, ben })
            {
                // Each student sees the invitation, with the teacher's name, before joining the
                // waiting room.
                string screen = run.WaitFor("TeacherInvitation/invitePanel [shown]");
                Assert.Contains("TeacherInvitation/teacherName: Tom Teacher", screen);
                Assert.Contains("TeacherInvitation/waitingRoom [shown]", run.Do("click TeacherInvitation.JoinRoom").WaitFor("TeacherInvitation/waitingRoom [shown]"));
            }

            // Starting room 101 moves both waiting players into the collaboration scene.
            Control(server, "/control/start", "{\"roomId\":\"101\"}");
            foreach (PlayerRun run in new[] { amy, ben })
            {
                Assert.StartsWith("== scene: ARGameMode_Collaboration", run.WaitFor("== scene: ARGameMode_Collaboration"));
                // Each player waits two seconds, drops two Forwards and presses ready.
                run.Do("sec 2");
                for (int i = 0; i < 2; i++)
                    run.DropBlock("LCActionBlocks[0]");
                run.Do("click CollaborationCodingGameManager.OnReadyBtnClick");
                // Checked after Amy's turn, before Ben readies: Ben's view shows his teammate
                // ready.
                if (run == amy) Assert.Contains("otherPlayersPanelTransform/otherPlayer0/readyCase [shown]", ben.WaitFor("readyCase [shown]"));
            }
            // Once both are ready, the ready-go canvas appears, then the result panel.
            Assert.Contains("readyGoCanvas [shown]", amy.WaitFor("readyGoCanvas [shown]"));
            string result = amy.WaitFor("LCStageResult/resultPanelParent [shown]");
            Assert.Contains("LCStageResult/resultPanelParent [shown]", result);
            Assert.Contains("LCMultiplayerManager/resultPlayerNames1: Ben Student", result);
            // The round was won: no try-again button.
            Assert.DoesNotContain("tryAgainButton [shown]", result);

            // A replay reloads the game that was played.
            ben.WaitFor("LCStageResult/resultPanelParent [shown]");
            // Ben's replay returns to the collaboration scene with the result panel gone.
            string replay = ben.Do("click LCMultiplayerManager.OnClickReplayGame").Do("sec 3").Screen();
            Assert.StartsWith("== scene: ARGameMode_Collaboration", replay);
            Assert.DoesNotContain("resultPanelParent [shown]", replay);

            // Ending the game leaves the room for the level map, which stays.
            Assert.StartsWith("== scene: LearningCenterLevel", amy.Do("click LCMultiplayerManager.EndGameButton").Do("sec 3").Screen());
            // Three more seconds on the level map show it is not left again.
            Assert.StartsWith("== scene: LearningCenterLevel", amy.Do("sec 3").Screen());
        }

        [Fact]
        public void AStudentWhoseGameRestartsMidRoundGetsTheReconnectPanelAndRejoinsTheRound()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            // Amy gets her own named folder so that a second run can reuse what the first left
            // there.
            string amyDir = PlayerRun.NewDataDir();
            // No using here: Amy's process is disposed by hand mid-round.
            PlayerRun amy = LogInToTheLevelMap(server, "student", "student123", amyDir);
            using PlayerRun ben = LogInToTheLevelMap(server, "student2", "student234");
            Control(server, "/control/invite", "{\"questionId\":4,\"players\":2}");
            foreach (PlayerRun run in new[] { amy, ben }) { run.WaitFor("invitePanel [shown]"); run.Do("click TeacherInvitation.JoinRoom").WaitFor("waitingRoom [shown]"); }
            Control(server, "/control/start", "{\"roomId\":\"101\"}");
            foreach (PlayerRun run in new[] { amy, ben }) run.WaitFor("== scene: ARGameMode_Collaboration");
            // Dispose closes Amy's input and waits for her process to exit; Ben then sees her
            // marked disconnected.
            amy.Dispose();
            Assert.Contains("otherPlayer0/disconnectedImage [shown]", ben.WaitFor("otherPlayer0/disconnectedImage [shown]"));

            using PlayerRun again = new PlayerRun(amyDir, server.Url);
            // A new run on Amy's folder shows the reconnect panel.
            Assert.Contains("TeacherInvitation/reconnectPanel [shown]", again.WaitFor("reconnectPanel [shown]"));
            // Reconnecting takes Amy back into the round, and the disconnected mark leaves Ben's
            // view.
            Assert.StartsWith("== scene: ARGameMode_Collaboration", again.Do("click TeacherInvitation.ReconnectToGame").WaitFor("== scene: ARGameMode_Collaboration"));
            Assert.DoesNotContain("otherPlayer0/disconnectedImage [shown]", ben.Do("sec 2").Screen());
        }
    }
}
