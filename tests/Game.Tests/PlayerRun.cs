// Runs the start (player/) as a person would, in its own process with its own data folder, feeding
// it typed commands and reading what `show` prints. Unless a server address is given, the start
// runs its own server stand-in on a free loopback port.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Game.Tests
{
    public sealed class PlayerRun : IDisposable
    {
        readonly Process process;
        readonly StringBuilder log = new StringBuilder();

        public PlayerRun(string dataDir = null, string serverUrl = null, string configSet = null, bool cameraAllowed = false, string googleAuthCode = null, string cameraPicture = null, string scene = null)
        {
            DataDir = dataDir ?? NewDataDir();
            string player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + player + "\"" + (configSet != null ? " --set \"" + configSet + "\"" : "") + (scene != null ? " --scene " + scene : ""))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.Environment["GAME_DATA_DIR"] = DataDir;
            info.Environment["GAME_CAMERA_ALLOWED"] = cameraAllowed ? "1" : "0";
            info.Environment["GAME_SERVER_PORT"] = Player.GameServerProcess.FreePort().ToString();
            info.Environment["GAME_GOOGLE_AUTH_CODE"] = googleAuthCode ?? "";
            info.Environment["GAME_CAMERA_PICTURE"] = cameraPicture ?? "";
            if (serverUrl != null) info.Environment["GAME_SERVER_URL"] = serverUrl;
            else info.Environment.Remove("GAME_SERVER_URL");
            process = Process.Start(info);
            process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginErrorReadLine();
        }

        public string DataDir { get; }

        /// <summary>
        /// A copy of the server stand-in whose data gives accounts these fields (JSON: username to fields,
        /// e.g. a programList as the login answers it, or mersAccess): the licence is passed by the test
        /// alone, never by the shipped data.
        /// </summary>
        public static Player.GameServerProcess ServerWithAccounts(string accountFieldsJson)
        {
            string root = NewDataDir(), folder = Path.Combine(root, "stubs", "GameServer");
            Directory.CreateDirectory(folder);
            Directory.CreateSymbolicLink(Path.Combine(root, "src"), Path.Combine(Path.GetDirectoryName(Player.GameServerProcess.ScriptFolder), "..", "src"));
            Directory.CreateSymbolicLink(Path.Combine(folder, "node_modules"), Path.Combine(Player.GameServerProcess.ScriptFolder, "node_modules"));
            File.Copy(Path.Combine(Player.GameServerProcess.ScriptFolder, "server.js"), Path.Combine(folder, "server.js"));
            System.Text.Json.Nodes.JsonNode data = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(Player.GameServerProcess.ScriptFolder, "data.json")));
            System.Text.Json.Nodes.JsonObject given = System.Text.Json.Nodes.JsonNode.Parse(accountFieldsJson).AsObject();
            foreach (System.Text.Json.Nodes.JsonNode account in data["accounts"].AsArray())
                foreach (KeyValuePair<string, System.Text.Json.Nodes.JsonNode> field in given[(string)account["username"]]?.AsObject() ?? new System.Text.Json.Nodes.JsonObject())
                    account[field.Key] = field.Value.DeepClone();
            File.WriteAllText(Path.Combine(folder, "data.json"), data.ToJsonString());
            return new Player.GameServerProcess(Player.GameServerProcess.FreePort(), Path.Combine(folder, "server.js"));
        }

        /// <summary>What the server stand-in lists under that name in `GET /control/results` (what the game has sent).</summary>
        public static System.Text.Json.JsonElement Sent(Player.GameServerProcess server, string list)
        {
            using System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
            return System.Text.Json.JsonDocument.Parse(client.GetStringAsync(server.Url + "/control/results").Result).RootElement.GetProperty(list).Clone();
        }

        public static string NewDataDir() => Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>Types one command (see README).</summary>
        public PlayerRun Do(string command)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            return this;
        }

        /// <summary>Drags a block (palette or program) onto the main panel, below its last block, and lets go; `dragged` is the index the dragged block has among the answer blocks (see README).</summary>
        public PlayerRun DropBlock(string block, int dragged = 0) =>
            Do("down " + block).Do("drag " + block + " 960 -2000").Do("enter LCActionBlocksAnswer[" + dragged + "] LCCommandManager.mainPanelBaseCollider").Do("up " + block + " 960 -2000");

        /// <summary>What `show` prints: the scene's name, then the visible texts and shown objects.</summary>
        public string Screen()
        {
            Do("show");
            StringBuilder screen = new StringBuilder();
            bool inScreen = false;
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                log.AppendLine(line);
                if (line.StartsWith("== scene:")) inScreen = true;
                if (!inScreen) continue;
                if (line == "==") return screen.ToString();
                screen.AppendLine(line);
            }
            throw new InvalidOperationException("The start ended:\n" + log);
        }

        /// <summary>Lets game time pass until the screen shows what is expected (events from the server arrive in real time).</summary>
        public string WaitFor(string expected, int seconds = 20)
        {
            string screen = "";
            for (DateTime end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end;)
            {
                screen = Do("sec 0.5").Screen();
                if (screen.Contains(expected)) return screen;
                System.Threading.Thread.Sleep(100);
            }
            return screen;
        }

        public void Dispose()
        {
            try
            {
                process.StandardInput.Close();
                if (!process.WaitForExit(30000)) process.Kill(true);
            }
            catch (InvalidOperationException) { }
            process.Dispose();
        }
    }
}
