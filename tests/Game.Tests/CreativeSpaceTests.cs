/*
 * Runs two end-to-end tests, each of which starts a local game server process and a player against
 * it. Each drives the player with typed commands (clicks, gestures, typing and "sec" waits). Each
 * command returns the run, so the steps chain, and Screen gives a text dump whose lines the test
 * searches. The first test builds a mission in the creative-space editor, sees it rejected while
 * the start is walled in, fixes it, uploads it and plays it, then checks the JSON the server
 * received. The second fills the server with missions over HTTP and checks the list's refresh and
 * paging.
 */
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    public class CreativeSpaceTests
    {
        [Fact]
        public void AMissionBuiltInTheEditorIsCheckedForAReachableGoalUploadedAndPlayedAndItsAnswerGoesToTheServer()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, configSet: "Classroom Production");
            run.Do("click ClassroomManager.OnCreativeSpaceBtnClick").Do("sec 3").Do("click ClassroomSelectLevelManager.OnCreativeSpaceBtnClick").Do("sec 3")
                .Do("click CreativeSpaceSceneManager.OnBuildYourMissionStaetBtnClick").Do("sec 1");
            // The start on the corner tile (5,5), obstacles on (6,5) and (7,5); the second moved to (5,6), walling the start in.
            foreach (string type in new[] { "StartPoint", "Obstacle", "Obstacle" }) run.Do("click Button_Create" + type).Do("click confirmBtn");
            // A press, drag and release on the same tile form one drag gesture, which moves the
            // selected object onto that tile before it is confirmed.
            run.Do("click CSAdditionalObjectBehaviour[2]").Do("down CSTileBehaviour[7]").Do("drag CSTileBehaviour[7]").Do("up CSTileBehaviour[7]").Do("click confirmBtn")
                .Do("click Button_CreateEndPoint").Do("click confirmBtn");
            // With the start walled in, finishing must bring up the invalid-setup overlay rather
            // than the panel that asks for the creator's details.
            string screen = run.Do("click CreativeSpaceMapCreationManager.OnCreateFinishBtnClick").Do("sec 4").Screen();
            Assert.Contains("CSMapEditingSceneUIManager/invalidSetupOverlayObj [shown]", screen);
            Assert.DoesNotContain("CSMapCreatorInfoInputPanelManager [shown]", screen);

            // Both obstacles removed, a crystal takes the first free tile (6,5), between the start and the goal (7,5).
            run.Do("click invalidSetupConfirmBtn").Do("click CSAdditionalObjectBehaviour[3]").Do("click removeBtn").Do("click CSAdditionalObjectBehaviour[1]").Do("click removeBtn")
                .Do("click Button_CreateCrystal").Do("click confirmBtn").Do("click CreativeSpaceMapCreationManager.OnCreateFinishBtnClick").Do("sec 4");
            // The creator's name must be typed before the create button, which uploads the mission
            // and opens its detail panel.
            screen = run.Do("type nameInputField Amy").Do("click CSMapCreatorInfoInputPanelManager.OnCreateBtnClick").Do("sec 6").Screen();
            Assert.Contains("CreativeSpaceQuestionDetailPanelManager [shown]", screen);
            // The server's first received mission must count the single crystal placed, and its
            // uniqueId must appear in the play link shown.
            JsonElement mission = PlayerRun.Sent(server, "missions")[0];
            Assert.Equal(1, mission.GetProperty("crystals").GetInt32());
            Assert.Contains("playLinkUrlTxt: https://creativespace.example/?qid=" + mission.GetProperty("uniqueId").GetString(), screen);

            // Played: Turn right, Forward, Collect, Forward (a dropped block goes first, so they are dropped back to front).
            run.Do("click CreativeSpaceQuestionDetailPanelManager.OnPlayBtnClick").Do("sec 5");
            string[] blocks = { "LCActionBlocks[0]", "ActionsBlock(Clone)", "LCActionBlocks[0]", "LCActionBlocks[2]" };
            for (int i = 0; i < blocks.Length; i++)
                run.DropBlock(blocks[i], i);
            // Running the four blocks must complete the mission with the one crystal collected.
            screen = run.Do("click CSCodingGameManager.OnRunCommandBtnClick").Do("sec 20").Screen();
            Assert.Contains("missionCompletedTitleText: Mission completed", screen);
            Assert.Contains("collectedCrystalCountText: Collected <color=#FED90C>1</color>", screen);
            // Single fails the test unless exactly one play was sent; its first trial must hold
            // four answers, one per dropped block.
            JsonElement play = PlayerRun.Sent(server, "plays").EnumerateArray().Single();
            Assert.Equal("complete", play.GetProperty("status").GetString());
            Assert.Equal(4, play.GetProperty("trialsList")[0].GetProperty("answer").GetArrayLength());
        }

        [Fact]
        public void ThePullDownRefreshesTheLatestListAndItsBottomLoadsTheNextPage()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, configSet: "Classroom Production");
            // Each list row shows one such line, so counting the lines that contain this path
            // counts the rows on screen.
            const string row = "quesitonScrollRect/selectLevelParent/selectLevelBtnPrefab(Clone)/uniqueIdTxt";
            Assert.Single(run.Do("click ClassroomManager.OnCreativeSpaceBtnClick").Do("sec 3").Screen().Split('\n'), l => l.Contains(row));

            using HttpClient client = new HttpClient();
            // Ten missions are posted straight to the server's API, bypassing the player, so the
            // list only changes once it is refreshed; .Result blocks until each post completes,
            // and EnsureSuccessStatusCode fails the test on any non-success status.
            for (int i = 0; i < 10; i++)
                client.PostAsync(server.Url + "/api/classroom/creativeSpace/submitGeneratedMission", new StringContent(
                    "{\"traps\":0,\"crystals\":0,\"content\":{},\"suggestedAnswer\":{\"answer\":[]},\"name\":\"M" + i + "\",\"email\":\"\"}", System.Text.Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            string screen = run.Do("down quesitonScrollRect 500 300").Do("drag quesitonScrollRect 500 290").Do("up quesitonScrollRect 500 290").Do("sec 3").Screen();
            // Eleven missions now exist (one listed before plus ten posted), yet the refresh shows
            // ten rows.
            Assert.Equal(10, screen.Split('\n').Count(l => l.Contains(row)));

            screen = run.Do("down quesitonScrollRect 500 300").Do("drag quesitonScrollRect 500 450").Do("up quesitonScrollRect 500 450").Do("sec 3").Screen();
            // The longer drag the other way shows the eleventh mission, so the row count rises
            // from 10 to 11.
            Assert.Equal(11, screen.Split('\n').Count(l => l.Contains(row)));
        }
    }
}
