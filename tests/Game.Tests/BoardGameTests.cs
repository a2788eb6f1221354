/*
 * These tests drive the board-game mode through PlayerRun, which takes text commands (clicks,
 * waits in seconds, marker and card events, virtual-button presses, block drops) and renders the
 * current scene as text that the assertions search. Each Do returns the same run, so a test is one
 * ordered script and each step sees the state the previous one left. OpenBoard and DropBlocks are
 * shared setup: OpenBoard walks from the main panel to a tracked board, and DropBlocks fills the
 * program panel. The ThunderGo test also starts a local game server and reads back what the game
 * uploaded to it through PlayerRun.Sent.
 */
using System.Linq;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    public class BoardGameTests
    {
        [Fact]
        public void TheBoardGameOpensOnlyWithTheCameraAllowed()
        {
            // This run is built without the cameraAllowed argument, so the same click sequence
            // that opens the game below leaves it on VerifyAppData with the no-camera title.
            using (PlayerRun denied = new PlayerRun())
            {
                string screen = denied.Do("click VerifyAppData.OnARBoardGameProgramBtnClick").Do("sec 3").Screen();
                Assert.StartsWith("== scene: VerifyAppData", screen);
                Assert.Contains("titleText: No camera permission title", screen);
            }

            using PlayerRun run = new PlayerRun(cameraAllowed: true);
            // The same click and three-second wait, now with the camera allowed, load the
            // board-game scene and show its welcome panel first.
            string shown = run.Do("click VerifyAppData.OnARBoardGameProgramBtnClick").Do("sec 3").Screen();
            Assert.StartsWith("== scene: ARBoardGame_Game1Only", shown);
            Assert.Contains("ARBoardGameUIManager/welcomingMessagePanelObj [shown]", shown);
        }

        /// <summary>Opens a board game from the main panel, past its guide, with the board in view.</summary>
        static PlayerRun OpenBoard(PlayerRun run, string game, string board)
        {
            // The welcome panel has to be dismissed before the per-game button is clicked, and
            // each game button is resolved by name as "On" + game + "BtnClick".
            run.Do("click VerifyAppData.OnARBoardGameProgramBtnClick").Do("sec 3")
                .Do("click ARBoardGameManager.OnWelcomingMessageOkBtnClick").Do("click ARBoardGameManager.On" + game + "BtnClick");
            // SpeedMatch goes straight to its board, while the other games first step through the
            // prepare-board guide (Next, then Scan now). Only after that is the board marker
            // reported as found.
            if (game != "SpeedMatch") run.Do("click ARBoardGamePrepareBoardPanelManager.OnNextArrowBtnClick").Do("click ARBoardGamePrepareBoardPanelManager.OnScanNowBtnClick");
            return run.Do("marker " + board + " found");
        }

        /// <summary>Drops palette blocks into a main panel holding this many; each lands first, so the program reads them backwards.</summary>
        static void DropBlocks(PlayerRun run, int placed, params int[] paletteIndexes)
        {
            // placed is incremented after each drop, so the blocks go to consecutive panel
            // positions. For example, DropBlocks(run, 1, 1, 0, 0, 1, 0, 2) puts palette block 1 at
            // position 1, block 0 at 2, and so on up to block 2 at position 6.
            foreach (int index in paletteIndexes)
                run.DropBlock("LCActionBlocks[" + index + "]", placed++);
        }

        [Fact]
        public void ThunderGoRefusesABoardWalledInSolvesTheRealOneAndUploadsItsTrials()
        {
            // FreePort supplies the port for a fresh server process, and the using declaration
            // disposes of that process when the test ends.
            int port = Player.GameServerProcess.FreePort();
            using Player.GameServerProcess server = new Player.GameServerProcess(port);
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, cameraAllowed: true);
            // The uploaded trials are read back from the server later, so the run has to be logged
            // in before the board is opened.
            AccountTests.LogIn(run, "student123");
            // Cards are placed by name and grid cell: the start at (0,0), the goal at (0,2), and
            // obstacles at (0,1) and (1,0). The two-second wait lets tracking settle before
            // Confirm is clicked.
            OpenBoard(run, "ThunderGo", "ThunderGoCoreGameManager/boardTracker")
                .Do("card Starting_v2 0 0").Do("card Goal 0 2").Do("card Obstacle_00 0 1").Do("card Obstacle_01 1 0").Do("sec 2");
            // The start is walled into its corner: no route on the board.
            Assert.Contains("invalidSetupDialogueObj [shown]", run.Do("click ARBoardGameManager.OnConfirmBtnClick").Do("sec 3").Screen());

            // Rescanning and then losing the Obstacle_01 marker removes the obstacle at (1,0),
            // which opens a route. The eight-second wait covers the pre-game observe phase before
            // its Confirm button is clicked.
            run.Do("click ThunderGoCoreGameManager.OnInvalidSetupScanBtnClick").Do("marker Obstacle_01 lost").Do("sec 2")
                .Do("click ARBoardGameManager.OnConfirmBtnClick").Do("sec 8")
                .Do("click ThunderGoCoreGameManager.OnPreGameObserveConfirmBtnClick").Do("sec 1")
                .Do("click ARBoardGameManager.OnMissionDescriptionPanelStartBtnClick").Do("sec 3");
            // A single block at position 0 is run and then stopped. That makes the first of the
            // two trials counted in the upload check at the end.
            DropBlocks(run, 0, 0);
            run.Do("click ThunderGoCoreGameManager.OnCoreGameRunBtnClick").Do("sec 10").Do("click ThunderGoCoreGameManager.OnCoreGameStopBtnClick").Do("sec 5");
            // Forward into the obstacle, then around it: right, forward, left, forward, forward, left, forward.
            DropBlocks(run, 1, 1, 0, 0, 1, 0, 2);
            // The twenty-second wait gives the robot time to walk all seven commands before the
            // result panel is read.
            string screen = run.Do("click ThunderGoCoreGameManager.OnCoreGameRunBtnClick").Do("sec 20").Screen();
            Assert.Contains("solutionTypeText: Arboardgame endgamepanel perfect", screen);
            Assert.Contains("commandCountText: Commands used: <color=#FED90C>7</color>", screen);

            // Going home is what triggers the upload, so Sent is read only after this click.
            // Single also asserts that exactly one question record arrived.
            run.Do("click ARBoardGameResultPanelManager.OnHomeBtnClick").Do("sec 3").Screen();
            JsonElement question = PlayerRun.Sent(server, "arbgQuestions").EnumerateArray().Single();
            // The two trials are the stopped one-block run and the solved seven-block run.
            Assert.Equal(2, question.GetProperty("question").GetProperty("answer_trials")[0].GetProperty("trialsList").GetArrayLength());
        }

        [Fact]
        public void SpaceWalkStopsOnAFootprintTurnedAwayAndWalksTheMendedPathToTheGoal()
        {
            using PlayerRun run = new PlayerRun(cameraAllowed: true);
            // The trailing word on each card sets its facing. FootPrint_01 at (0,2) faces left,
            // away from the goal at (1,2).
            OpenBoard(run, "SpaceWalk", "SpaceWalkCoreGameManager/boardTracker")
                .Do("card Starting_v2 0 0 up").Do("card FootPrint_00 0 1 up").Do("card FootPrint_01 0 2 left").Do("card Goal 1 2").Do("sec 2");
            // Play is reused for both attempts. It confirms the board, starts the mission, runs
            // the program and returns the screen after fifteen seconds.
            string Play() => run.Do("click ARBoardGameManager.OnConfirmBtnClick").Do("sec 1").Do("click ARBoardGameManager.OnMissionDescriptionPanelStartBtnClick").Do("sec 8")
                .Do("click SpaceWalkCoreGameManager.OnCoreGameRunBtnClick").Do("sec 15").Screen();
            // With the footprint turned away, the run stops short: the end-game dialog appears but
            // the result panel does not.
            string stuck = Play();
            Assert.Contains("EndGamePanelUIManager/dialogBox [shown]", stuck);
            Assert.DoesNotContain("ARBoardGameResultPanelManager [shown]", stuck);

            // Expanding the dialog exposes Retry. The footprint card is then reported again at the
            // same cell facing right, toward the goal, before the second Play.
            run.Do("click EndGamePanelManager.OnDialogFullScreenBtnClick").Do("click SpaceWalkCoreGameManager.OnCoreGameRetryBtnClick").Do("card FootPrint_01 0 2 right").Do("sec 2");
            string screen = Play();
            Assert.Contains("stepCountText: Steps used: <color=#FED90C>2</color>", screen);
            Assert.Contains("animObj_Perfect [shown]", screen);
        }

        [Fact]
        public void SpeedMatchWantsBothStartCornersThenClearsEveryQuestionInTurns()
        {
            using PlayerRun run = new PlayerRun(cameraAllowed: true);
            // SpeedMatch needs no guide, so the board is in view right after its button.
            OpenBoard(run, "SpeedMatch", "SpeedMatchCoreGameManager/boardTracker");
            // Red answers and blue questions on the left half, blue answers and red questions on the right.
            foreach (string card in new[] { "00 0 1", "01 1 1", "12 2 2", "13 3 2", "02 1 3", "03 2 4", "04 8 0", "05 7 1", "08 6 1", "09 6 3", "06 5 2", "07 7 4" })
                run.Do("card VuMark_" + card);
            // With cards placed but neither start corner chosen, Confirm shows the
            // players-not-set-up error instead of starting.
            Assert.Contains("preGameErrorDialogTxt: Players are not set up properly.", run.Do("sec 2").Do("click ARBoardGameManager.OnConfirmBtnClick").Screen());

            // Pressing one virtual button per bottom corner sets both start positions. The
            // right-hand character is then rotated before the game is confirmed and the first turn
            // is readied.
            run.Do("vbutton Left_BottomLeft press").Do("vbutton Right_BottomRight press").Do("sec 1")
                .Do("click SpeedMatchCoreGameManager.OnRightCharacterRotateLeftBtnClick").Do("sec 2")
                .Do("click ARBoardGameManager.OnConfirmBtnClick").Do("click SpeedMatchCoreGameManager.OnInGameUISuggestedTurnPanelReadyBtnClick");
            string[] left = { "Forward", "RotateRight", "Forward", "Forward", "RotateLeft", "Forward", "RotateRight", "Forward", "RotateLeft" };
            string[] right = { "Forward", "Forward", "RotateRight", "Forward", "RotateLeft", "Forward", "RotateRight", "Forward", "Forward" };
            // Each turn queues one move for each character and then runs both; the nine entries in
            // each array give the "Turn 9" asserted at the end.
            for (int turn = 0; turn < left.Length; turn++)
                run.Do("click SpeedMatchCoreGameManager.OnLeftCharacterPlayGame" + left[turn] + "BtnClick").Do("click SpeedMatchCoreGameManager.OnRightCharacterPlayGame" + right[turn] + "BtnClick")
                    .Do("click SpeedMatchCoreGameManager.OnCoreGameRunBtnClick").Do("sec 5");
            string screen = run.Screen();
            Assert.Contains("SpeedMatchEndGameUIManager/endGamePanelBG [shown]", screen);
            Assert.Contains("solutionTurnNumTxt: Turn 9", screen);
        }
    }
}
