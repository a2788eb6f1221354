/*
 * Checks the app's first start with PlayerRun. A fresh data folder leads to the VerifyAppData main
 * panel, a persistent folder holding the level JSON, and a SQLite coding.db at user_version 5 with
 * its checksum rows. An older database built from the first two update scripts is brought to
 * version 5 when the app starts. With nothing listening on the server port, the network error
 * popup appears, and its button retries once a server is started on that port.
 */
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartingTheAppPreparesItsDataAndShowsTheMainPanel()
        {
            using PlayerRun run = new PlayerRun();
            string screen = run.Screen();

            Assert.StartsWith("== scene: VerifyAppData", screen);
            Assert.Contains("VerifyAppDataUIManager/mainPanel [shown]", screen);
            Assert.Contains("VerifyAppDataUIManager/loginPanelBtnObject [shown]", screen);
            string persistent = Path.Combine(run.DataDir, "persistent");
            // The level details file has been downloaded into persistent/JSON/LevelDetails.
            Assert.True(File.Exists(Path.Combine(persistent, "JSON", "LevelDetails", "levelstage_hour_of_code.json")));
            using SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(persistent, "coding.db"));
            db.Open();
            SqliteCommand cmd = db.CreateCommand();
            cmd.CommandText = "PRAGMA user_version";
            Assert.Equal(5L, (long)cmd.ExecuteScalar());
            cmd.CommandText = "SELECT count(*) FROM asset_checksum WHERE asset_type = 'LevelDetails' AND additional_info = 'levelstage_hour_of_code.json'";
            // Each downloaded file has one checksum row, so a count of 1 also rules out
            // duplicates.
            Assert.Equal(1L, (long)cmd.ExecuteScalar());
            // The version answer offered each program's level content, and it was downloaded.
            cmd.CommandText = "SELECT count(*) FROM asset_checksum WHERE asset_type = 'LevelDetails' AND additional_info = 'hour_of_code'";
            // Exactly one row records the Hour of Code program's level content.
            Assert.Equal(1L, (long)cmd.ExecuteScalar());
        }

        [Fact]
        public void AnOlderLocalDatabaseIsBroughtUpToDateByTheUpdateScripts()
        {
            string dataDir = PlayerRun.NewDataDir();
            string persistent = Path.Combine(dataDir, "persistent");
            Directory.CreateDirectory(persistent);
            string scripts = Path.Combine(UnityEngine.Application.streamingAssetsPath, "LocalDBUpdateSql", "coding.db");
            // Pooling=False makes disposing the connection close the file before the player
            // process opens it.
            using (SqliteConnection old = new SqliteConnection("Data Source=" + Path.Combine(persistent, "coding.db") + ";Pooling=False"))
            {
                old.Open();
                SqliteCommand create = old.CreateCommand();
                // Only scripts 0→1 and 1→2 are applied, then user_version is set to 2, so the app
                // must run every later update itself.
                create.CommandText = File.ReadAllText(Path.Combine(scripts, "update_from_0_to_1.sql")) + File.ReadAllText(Path.Combine(scripts, "update_from_1_to_2.sql")) + "PRAGMA user_version = 2;";
                create.ExecuteNonQuery();
            }

            // The using block ends the player process before the database is read.
            using (PlayerRun run = new PlayerRun(dataDir))
                Assert.Contains("mainPanel [shown]", run.Screen());

            using SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(persistent, "coding.db") + ";Pooling=False");
            db.Open();
            SqliteCommand cmd = db.CreateCommand();
            cmd.CommandText = "PRAGMA user_version";
            Assert.Equal(5L, (long)cmd.ExecuteScalar());
            cmd.CommandText = "SELECT count(*) FROM pragma_table_info('entire_trial_log') WHERE name = 'difficulty'";
            Assert.Equal(1L, (long)cmd.ExecuteScalar());
        }

        [Fact]
        public void WithTheServerDownTheNetworkErrorPopupRetriesTheVersionCheck()
        {
            // The free port has no server yet, so the version check fails.
            int port = Player.GameServerProcess.FreePort();
            using PlayerRun run = new PlayerRun(serverUrl: "http://127.0.0.1:" + port);
            string screen = run.Screen();
            Assert.Contains("contentText: Server connection failed", screen);
            Assert.DoesNotContain("mainPanel [shown]", screen);

            using Player.GameServerProcess server = new Player.GameServerProcess(port);
            // Clicking the popup's yellow button retries the version check, which now succeeds.
            run.Do("click LCGeneralPopupCanvas(Clone)/buttonsContainerTransform/generalYellowButtonTemplate(Clone)");
            screen = run.Screen();
            Assert.Contains("VerifyAppDataUIManager/mainPanel [shown]", screen);
        }
    }
}
