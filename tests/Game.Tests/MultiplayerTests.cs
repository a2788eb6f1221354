using System.Net.Http;
using System.Text;
using Xunit;

namespace Game.Tests
{
    public class MultiplayerTests
    {
        static void Control(Player.GameServerProcess server, string path, string json)
        {
            using HttpClient client = new HttpClient();
            client.PostAsync(server.Url + path, new StringContent(json, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
        }

        [Fact]
        public void ATeachersInvitationLeadsThroughTheWaitingRoomIntoTheCollaborationRound()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url);
            run.Do("click LCLoginManager.OnOpenLoginPanelBtnClick").Do("type usernameField student")
                .Do("type passwordField student123").Do("click LCLoginManager.OnLoginBtnClick")
                .Do("click VerifyAppData.OnFullVersionBtnClick");
            Assert.StartsWith("== scene: LearningCenterLevel", run.Screen());

            Control(server, "/control/invite", "{\"questionId\":1,\"players\":1}");
            string screen = run.WaitFor("TeacherInvitation/invitePanel [shown]");
            Assert.Contains("TeacherInvitation/teacherName: Tom Teacher", screen);

            screen = run.Do("click TeacherInvitation.JoinRoom").WaitFor("TeacherInvitation/waitingRoom [shown]");
            Assert.Contains("TeacherInvitation/waitingRoom [shown]", screen);

            Control(server, "/control/start", "{\"roomId\":\"101\"}");
            screen = run.WaitFor("== scene: ARGameMode_Collaboration");
            Assert.StartsWith("== scene: ARGameMode_Collaboration", screen);
        }
    }
}
