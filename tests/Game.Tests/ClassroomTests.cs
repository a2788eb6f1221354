/*
 * These tests drive the classroom configuration set through PlayerRun scripts, usually against a
 * local game server whose received data is read back with PlayerRun.Sent. The pairing test runs
 * two games at once: the classroom screen publishes a QR code to the server, and that code is
 * rendered to a picture and given as the camera image of a second run acting as a teacher's phone.
 * The two runs are then advanced in alternation until the screen shows the paired account. The
 * other tests play textbook and shared-screen missions and check the scene reached and the
 * uploaded results.
 */
using System.IO;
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

            // code stays null until the server has received a QR code, and Assert.NotNull fails
            // the test if none arrives.
            string code = null;
            // The screen is polled up to 100 times, 0.2 seconds of game time each, so up to 20
            // seconds in all. The loop stops early once a code appears.
            for (int i = 0; i < 100 && code == null; i++)
            {
                run.Do("sec 0.2").Screen();
                JsonElement codes = PlayerRun.Sent(server, "qrCodes");
                if (codes.GetArrayLength() > 0) code = codes[0].GetString();
            }
            Assert.NotNull(code);
            // The phone: the Learning Center's QR scanner, logged in, its camera seeing the screen's code.
            string picture = Path.Combine(Path.GetTempPath(), "qr-" + code + ".png");
            // The code is drawn as a 256×256 texture and saved as a PNG in the temp folder. That
            // file becomes the camera picture of the phone run.
            File.WriteAllBytes(picture, GameManager.GetQRCodeTexture(code, 256, 256).EncodeToPNG());
            using PlayerRun phone = new PlayerRun(serverUrl: server.Url, configSet: "Classroom DEV QR Scanner", cameraPicture: picture);
            // The phone logs in as the teacher before opening the scanner, so the scan pairs the
            // screen with that teacher's account.
            phone.Do("click LCLoginManager.OnOpenLoginPanelBtnClick").Do("type usernameField teacher").Do("type passwordField teacher123")
                .Do("click LCLoginManager.OnLoginBtnClick").Do("click QrCodeScanningManager.OnQrScannerBtnClick");
            // The phone's camera decodes in the background: both games run in real time until the screen shows the account.
            string screen = "";
            // Each of the up to 40 rounds advances the phone half a second and then the screen
            // half a second. The loop ends as soon as the screen shows the teacher's display name.
            for (int i = 0; i < 40 && !screen.Contains("buttonDisplayNameText: Tom Teacher"); i++)
            {
                phone.Do("sec 0.5").Screen();
                screen = run.Do("sec 0.5").Screen();
            }
            Assert.Contains("ClassroomModeCommonUIObjectManager/buttonDisplayNameText: Tom Teacher", screen);
            // Once pairing succeeds, the phone's scanner is no longer shown.
            Assert.DoesNotContain("QrCodeScanningManager [shown]", phone.Do("sec 1").Screen());
        }

        [Fact]
        public void ATextbookMissionIsPlayedAndTheGameReturnsToTheSamePageOfTheBook()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, configSet: "Classroom Production");
            // This navigates into the left-hand book, moves to its next page and opens that page's
            // mission. The later check confirms the game comes back to this page.
            run.Do("click ClassroomManager.OnInteractiveClassroomBtnClick").Do("sec 3")
                .Do("click ChapterInfo.OnLeftBookBtnClick").Do("sec 3")
                .Do("click TextbookEditModeController.OnNextPageBtnClick")
                .Do("click TextbookEditModeController.OnMissionBtnClick")
                .Do("click MissionButtonController.OnMissionBtnClick").Do("sec 1")
                .Do("click TextbookEditModeController.OnStageDescPanelStartBtnClick").Do("sec 5");
            // Two copies of the first palette block are dropped with no explicit position.
            for (int i = 0; i < 2; i++)
                run.DropBlock("LCActionBlocks[0]");
            run.Do("click SingleModeCodingGameManager.OnRunCommandBtnClick").Do("sec 30");
            Assert.StartsWith("== scene: ARGameMode_Single_InteractiveLesson", run.Screen());

            // The main-menu button returns to the lesson scene on slide 2 of 3, the page the
            // mission was opened from.
            string screen = run.Do("click ResultPanel.OnClickMainMenuButton").Do("sec 5").Screen();
            Assert.StartsWith("== scene: InteractiveLessons", screen);
            Assert.Contains("pageControllerSlideNumTxt: Il slide 2 / 3", screen);
            // The first classroom result must carry the mission's question id and a complete
            // status.
            JsonElement result = PlayerRun.Sent(server, "classroomResults")[0];
            Assert.Equal("mq-1", result.GetProperty("questionId").GetString());
            Assert.Equal("complete", result.GetProperty("status").GetString());
        }

        [Fact]
        public void ATextbooksTwoPlayerMissionOpensTheSharedScreenGame()
        {
            using PlayerRun run = new PlayerRun(configSet: "Classroom Production");
            // The lesson list shows the Loops lesson and a lock icon.
            string screen = run.Do("click ClassroomManager.OnInteractiveClassroomBtnClick").Do("sec 3").Screen();
            Assert.Contains("lessonButtonPrefab(Clone)/lessonBtnTxt: Loops", screen);
            Assert.Contains("lessonButtonPrefab(Clone)/lockIcon [shown]", screen);

            // missionPrefab(Clone)[1] selects the second mission on the page; starting it loads
            // the two-player classroom scene rather than the single-player one.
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
            // This chooses a play mode and difficulty 1 and moves on. The five-second wait lets
            // the shared-screen scene load before students join.
            run.Do("click ClassroomManager.OnCollaborationLessonsBtnClick").Do("sec 1")
                .Do("click ClassroomCollabPlayModeButtonController.OnPlayModeBtnClick")
                .Do("click ClassroomCollabQuestionSelectionPanelManager.OnDifficultyBtnClick 1")
                .Do("click ClassroomCollabQuestionSelectionPanelManager.OnNextBtnClick").Do("sec 5");
            // Each student's controls are a ClassroomCommandManager with the student's index, 0 or
            // 1, appended to the name.
            for (int student = 0; student < 2; student++)
            {
                string manager = "ClassroomCommandManager" + student;
                // Joining is a pointer press on the join button, followed by a wait before any
                // blocks are placed.
                run.Do("down " + manager + "/joinBtnContainer/joinBtn").Do("sec 1.5");
                // Each student places two directional blocks. A block is pressed in the block
                // container, the pointer enters the answer container over MainCommandsParent, and
                // the block is released.
                for (int i = 0; i < 2; i++)
                    run.Do("down " + manager + "/uiManager/answerBlockContainer/DirectionalBlock(Clone)")
                        .Do("enter " + manager + "/uiManager/answerBlockAnswerContainer/DirectionalAnswerBlock(Clone) " + manager + "/MainCommandsParent")
                        .Do("up " + manager + "/uiManager/answerBlockContainer/DirectionalBlock(Clone)");
            }
            // Both students must be ready before the programs run; the thirty-second wait covers
            // the joint run up to the team result.
            run.Do("click ClassroomCommandManager0.OnClassroomModeReadyBtnClick")
                .Do("click ClassroomCommandManager1.OnClassroomModeReadyBtnClick").Do("sec 30");
            Assert.Contains("ClassroomCollaborationResultPanelBehaviour/missionSuccessTitleText: Mission success", run.Screen());

            Assert.StartsWith("== scene: Classroom", run.Do("click ResultPanel.OnClickMainMenuButton").Do("sec 3").Screen());
            JsonElement result = PlayerRun.Sent(server, "classroomResults")[0];
            Assert.Equal("complete", result.GetProperty("status").GetString());
            // The uploaded result is complete and holds two entries in its trialsList.
            Assert.Equal(2, result.GetProperty("trialsList").GetArrayLength());
        }
    }
}
