/*
 * Drives a PlayerRun through typed commands and asserts on the text of its screen dump: the scene
 * header it starts with, which objects are marked shown and what their texts read. Tests that need
 * a backend start a GameServerProcess on a free port and hand its Url to each run; some first seed
 * that server through Post. Kept state is checked by sharing one NewDataDir folder: the first run
 * is disposed before a second run starts on the same folder. LogIn returns the run, so callers
 * keep chaining Do, Screen or WaitFor.
 */
using System.Collections.Generic;
using System.Net.Http;
using Xunit;

namespace Game.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Opens the login panel, types the username "student" and the given password, then clicks
        /// login. The tests pass "student123" to succeed and "wrong" to fail.
        /// </summary>
        internal static PlayerRun LogIn(PlayerRun run, string password)
        {
            return run.Do("click LCLoginManager.OnOpenLoginPanelBtnClick")
                .Do("type usernameField student")
                .Do("type passwordField " + password)
                .Do("click LCLoginManager.OnLoginBtnClick");
        }

        [Fact]
        public void HourOfCodeAsAGuestOpensItsLevelMap()
        {
            using PlayerRun run = new PlayerRun();
            // This path needs no login: the Hour of Code button alone must lead to the level map
            // scene.
            string screen = run.Do("click VerifyAppData.OnHourOfCodeProgramBtnClick").Screen();
            Assert.StartsWith("== scene: LearningCenterLevel", screen);
            Assert.Contains("levelName: Hour of Code", screen);
        }

        [Fact]
        public void AWrongPasswordShowsTheFailureAndTheRightOneLogsInAndIsRememberedAtTheNextStart()
        {
            // Both runs below use this one server and this one data folder, so the second start
            // can only show the user from what the first run left behind.
            int port = Player.GameServerProcess.FreePort();
            using Player.GameServerProcess server = new Player.GameServerProcess(port);
            string dataDir = PlayerRun.NewDataDir();
            // The inner block disposes the first run before the second one starts on the same
            // folder.
            using (PlayerRun run = new PlayerRun(dataDir, server.Url))
            {
                string screen = LogIn(run, "wrong").Screen();
                Assert.Contains("LCLoginUIManager/loginFailedMessageObject [shown]", screen);
                Assert.DoesNotContain("userDisplayNameText", screen);

                // Only the password is retyped, so this relies on the username that LogIn typed
                // still being in its field.
                run.Do("type passwordField student123").Do("click LCLoginManager.OnLoginBtnClick");
                screen = run.Screen();
                Assert.Contains("userDisplayNameText: Amy Student", screen);
                Assert.DoesNotContain("LCLoginUIManager/loginPanel [shown]", screen);
            }

            using PlayerRun again = new PlayerRun(dataDir, server.Url);
            // No login steps are given here: the name and id must come from the saved session.
            string restarted = again.Screen();
            Assert.Contains("userDisplayNameText: Amy Student", restarted);
            Assert.Contains("userIdText: ID: 1001", restarted);
        }

        [Fact]
        public void MusicTurnedOffInTheSettingsStaysOffAtTheNextStart()
        {
            // No server url is passed, so the music setting is kept through the data folder alone.
            string dataDir = PlayerRun.NewDataDir();
            using (PlayerRun run = new PlayerRun(dataDir))
                Assert.Contains("LCSettingsPanelView/bgmOffButton [shown]",
                    run.Do("click SettingsPanelModel.OnSettingsBtnClick").Do("click SettingsPanelModel.OnTurnBGMOffBtnClick").Screen());

            using PlayerRun again = new PlayerRun(dataDir);
            string screen = again.Do("click SettingsPanelModel.OnSettingsBtnClick").Screen();
            Assert.Contains("LCSettingsPanelView/bgmOffButton [shown]", screen);
            // Only background music was turned off, so sound effects still showing on checks that
            // the two settings are stored apart.
            Assert.Contains("LCSettingsPanelView/sfxOnButton [shown]", screen);
        }

        [Fact]
        public void ExplorerWithoutTheProgramOffersItsSignupPage()
        {
            using PlayerRun run = new PlayerRun();
            string screen = run.Do("click AccountManager.set_HasExplorerProgram true").Do("click VerifyAppData.OnExplorerProgramBtnClick").Do("sec 1").Screen();
            Assert.StartsWith("== scene: VerifyAppData", screen);
            Assert.Contains("DecreteSwipeImagePanelView/bottomButtonText: Join program", screen);

            screen = run.Do("click DecreteSwipeImagePanelManager.OnBottomBtnClick").Do("sec 1").Screen();
            // %23 is the URL-encoded '#', so the screen must show the signup fragment of the
            // program page inside an encoded URL.
            Assert.Contains("explorer-program%23explorer-signup", screen);
        }

        [Fact]
        public void FullVersionWithoutTheProgramOffersItAndLogoutWipesTheSession()
        {
            using PlayerRun run = new PlayerRun();
            // LogIn returns the run, so the full-version click runs on the logged-in session.
            LogIn(run, "student123").Do("click VerifyAppData.OnFullVersionBtnClick");
            string screen = run.Screen();
            Assert.StartsWith("== scene: LearningCenterLevel", screen);
            Assert.Contains("fullVersionLearnMorePanel [shown]", screen);

            // Logging out takes three clicks: open settings, logout, then confirm.
            run.Do("click SettingsPanelModel.OnSettingsBtnClick")
                .Do("click SettingsPanelModel.OnLogoutBtnClick")
                .Do("click SettingsPanelModel.OnLogoutConfirmBtnClick");
            screen = run.Screen();
            Assert.StartsWith("== scene: VerifyAppData", screen);
            Assert.Contains("VerifyAppDataUIManager/loginPanelBtnObject [shown]", screen);
            Assert.DoesNotContain("userDisplayNameText", screen);
        }

        [Fact]
        public void TheProgressReportShowsTheStudentsLevelsAndTurnsItsPages()
        {
            using PlayerRun run = new PlayerRun();
            // "sec" steps sit between the actions and the screen read, as in the report steps
            // below.
            string screen = LogIn(run, "student123").Do("sec 2").Do("click VerifyAppData.OnInAppReportBtnClick").Do("sec 3").Screen();
            Assert.StartsWith("== scene: InAppReport", screen);
            Assert.Contains("IARUIManager/userNameTxt: Amy Student", screen);
            Assert.Contains("tabNameTxt: Planet One", screen);
            // The text before " / 4" is empty in the expected line, so the assertion pins that
            // exact spacing.
            Assert.Contains("IARUIManager/missionPlayedTotalTxt:  / 4", screen);

            // Next moves the report to page 2 of 4, and Back leaves the report for VerifyAppData.
            Assert.Contains("IARUIManager/pageNumTxt: 2 / 4", run.Do("click IARManager.OnNextBtnClick").Do("sec 1").Screen());
            Assert.StartsWith("== scene: VerifyAppData", run.Do("click IARManager.OnBackBtnClick").Do("sec 3").Screen());
        }
        /// <summary>
        /// Sends the form URL-encoded to the server's url plus path and blocks on Result.
        /// EnsureSuccessStatusCode throws on a non-success status, which fails the calling test.
        /// </summary>
        static void Post(Player.GameServerProcess server, string path, Dictionary<string, string> form)
        {
            using HttpClient client = new HttpClient();
            client.PostAsync(server.Url + path, new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
        }

        [Fact]
        public void AnUpdateOffersSkipWhichCarriesOnToTheMainPanelAndAForcedOneOffersUpdateOnly()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            // The update is posted before the run starts, so the very first screen already carries
            // the offer.
            Post(server, "/control/update", new Dictionary<string, string> { ["appUrl"] = "https://example.org/app" });
            using (PlayerRun run = new PlayerRun(serverUrl: server.Url))
            {
                string screen = run.Screen();
                Assert.Contains("titleText: New version available", screen);
                Assert.Contains("generalYellowButtonTemplate(Clone): Skip", screen);
                Assert.DoesNotContain("VerifyAppDataUIManager/mainPanel [shown]", screen);
                // [0] picks the first cloned yellow button, which is Skip; after it the main panel
                // must be shown.
                Assert.Contains("VerifyAppDataUIManager/mainPanel [shown]", run.Do("click generalYellowButtonTemplate(Clone)[0]").Screen());
            }

            // The same post with force=true makes a fresh run on the same server offer Update and
            // no Skip.
            Post(server, "/control/update", new Dictionary<string, string> { ["appUrl"] = "https://example.org/app", ["force"] = "true" });
            using PlayerRun forced = new PlayerRun(serverUrl: server.Url);
            string forcedScreen = forced.Screen();
            Assert.Contains("generalYellowButtonTemplate(Clone): Update", forcedScreen);
            // The check covers the whole screen text, so no object may show Skip anywhere.
            Assert.DoesNotContain("Skip", forcedScreen);
        }

        [Fact]
        public void AGoogleSignInShowsTheUserAndTheNextStartSignsInAgainSilently()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            string dataDir = PlayerRun.NewDataDir();
            // The run gets a Google auth code, and WaitFor is used instead of a single Screen read
            // to catch the user's name.
            using (PlayerRun run = new PlayerRun(dataDir, server.Url, googleAuthCode: "google-student-code"))
                Assert.Contains("userDisplayNameText: Amy Student",
                    run.Do("click LCLoginManager.OnOpenLoginPanelBtnClick").Do("click LCLoginManager.OnGoogleLoginBtnClick").WaitFor("userDisplayNameText"));

            // The next start takes the silent Google path only when the sign-in left its flag set.
            Assert.Matches("\"IS_GOOGLE_LOGIN\": \\{[^}]*\"Value\": \"1\"", System.IO.File.ReadAllText(System.IO.Path.Combine(dataDir, "PlayerPrefs.json")));
            using PlayerRun again = new PlayerRun(dataDir, server.Url, googleAuthCode: "google-student-code");
            // The second run clicks nothing, so the name must come from the silent sign-in path.
            Assert.Contains("userDisplayNameText: Amy Student", again.WaitFor("userDisplayNameText"));
        }

        [Fact]
        public void AChosenLanguageRedrawsTheTextsAndIsKeptAtTheNextStart()
        {
            string dataDir = PlayerRun.NewDataDir();
            using (PlayerRun run = new PlayerRun(dataDir))
            {
                // The language is picked by clicking the Spanish entry by name in the opened
                // language panel.
                string screen = run.Do("click SettingsPanelModel.OnSettingsBtnClick").Do("click SettingsPanelModel.OnLanguageBtnClick").Do("click Spanish").Screen();
                Assert.Contains("LCSettingsPanelView/languageBtnText: Español", screen);
                screen = run.Do("click SettingsPanelModel.OnLanguageBtnClick").Screen();
                Assert.Contains("LCSettingsPanelView/settingsLanguagePanel/Spanish/indicator [shown]", screen);
            }

            using PlayerRun again = new PlayerRun(dataDir);
            // After a restart with no clicks, the login button already reads in Spanish, so the
            // choice was kept in the data folder.
            Assert.Contains("VerifyAppDataUIManager/loginBtnText: Iniciar sesión", again.Screen());
        }

        [Fact]
        public void ALoginElsewhereEndsTheSessionWithItsPopupAndABlockedEdmodoStudentIsToldSo()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            string dataDir = PlayerRun.NewDataDir();
            using (PlayerRun run = new PlayerRun(dataDir, server.Url))
                Assert.Contains("userDisplayNameText: Amy Student", LogIn(run, "student123").Screen());

            // Logs the same user in straight at the server between the two runs, so the kept
            // session on the data folder is no longer the latest one.
            Post(server, "/api/user/login", new Dictionary<string, string> { ["username"] = "student", ["password"] = "student123" });
            using PlayerRun again = new PlayerRun(dataDir, server.Url);
            string screen = again.Screen();
            Assert.Contains("contentText: Other device logged in", screen);
            // The popup's yellow button dismisses it and leaves the login panel shown with no
            // user.
            screen = again.Do("click generalYellowButtonTemplate(Clone)").Screen();
            Assert.Contains("LCLoginUIManager/loginPanel [shown]", screen);
            Assert.DoesNotContain("userDisplayNameText", screen);

            // The "web" command hands the run an edmodo URL carrying an access token, and the run
            // must answer with the rejection popup text.
            screen = again.Do("click LCLoginManager.OnEdmodoLoginBtnClick").Do("web nd-cg://edmodo?access_token=edmodo-blocked-token").Do("sec 1").Screen();
            Assert.Contains("contentText: Edmodo login reject student", screen);
        }
    }
}
