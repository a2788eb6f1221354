// Runs the start (player/) as a person would, in its own process with its own data folder and its
// own server stand-in on a free loopback port, feeding it a script of typed commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    public sealed class PlayerRun
    {
        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        public string Run(string script, Dictionary<string, string> env = null)
        {
            string scriptFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(scriptFile, script);
            string player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + player + "\" --script \"" + scriptFile + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.Environment["GAME_DATA_DIR"] = DataDir;
            info.Environment["GAME_SERVER_PORT"] = Player.GameServerProcess.FreePort().ToString();
            info.Environment.Remove("GAME_SERVER_URL");
            if (env != null) foreach (var kv in env) info.Environment[kv.Key] = kv.Value;
            using Process p = Process.Start(info);
            var stdout = p.StandardOutput.ReadToEndAsync();
            var stderr = p.StandardError.ReadToEndAsync();
            if (!p.WaitForExit(120000)) { p.Kill(true); throw new TimeoutException("player did not finish"); }
            File.Delete(scriptFile);
            return stdout.Result + stderr.Result;
        }

        /// <summary>The last `show` block of the output.</summary>
        public static string LastScreen(string output)
        {
            int i = output.LastIndexOf("== scene:", StringComparison.Ordinal);
            return i < 0 ? "" : output.Substring(i);
        }
    }
}
