// Starts the server stand-in (stubs/GameServer, on Node.js) on a loopback port and stops it again.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Player
{
    /// <summary>
    /// Starts a Node.js server script as a child process, blocks until the server answers on its
    /// health path, and stops the whole process tree again on Dispose. The constructor either
    /// returns with the server ready or throws.
    /// </summary>
    public sealed class GameServerProcess : IDisposable
    {
        /// <summary>
        /// This object owns the child process. Dispose kills it if it is still running and then
        /// releases the handle.
        /// </summary>
        readonly Process process;

        /// <summary>
        /// The base address, with no trailing slash, so paths such as "/health" are appended
        /// directly.
        /// </summary>
        public string Url { get; }

        /// <summary>The stand-in of this checkout, or the server.js of another copy (a test's, with data of its own).</summary>
        public GameServerProcess(int port, string script = null)
        {
            Url = "http://127.0.0.1:" + port;
            script ??= Path.Combine(ScriptFolder, "server.js");
            // The script path is quoted so that a folder name with spaces still reaches node as a
            // single argument.
            ProcessStartInfo info = new ProcessStartInfo("node", "\"" + script + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // The port reaches the script only through this environment variable. The command line
            // carries just the script path.
            info.Environment["GAME_SERVER_PORT"] = port.ToString();
            process = Process.Start(info);
            // A null Data marks the end of the stream, so it is skipped. Standard output is echoed
            // only when Verbose is set, but standard error is always echoed, with a "[server] "
            // prefix.
            process.OutputDataReceived += (s, e) => { if (e.Data != null && Verbose) Console.WriteLine("[server] " + e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine("[server] " + e.Data); };
            // Reading starts only after both handlers are attached. Both redirected pipes are
            // drained this way, so the child never stalls on a full pipe.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            using HttpClient client = new HttpClient();
            // The loop polls up to 200 times with 50 ms pauses, which is about ten seconds plus
            // request time before giving up.
            for (int i = 0; i < 200; i++)
            {
                try
                {
                    // Blocking on .Result wraps a refused connection in an AggregateException,
                    // which is caught so the loop retries. A reply with a non-success status also
                    // just loops again.
                    if (client.GetAsync(Url + "/health").Result.IsSuccessStatusCode) return;
                }
                catch (AggregateException) { }
                // If the process has already died, the loop stops waiting at once and falls
                // through to the exception.
                if (process.HasExited) break;
                Thread.Sleep(50);
            }
            // This is reached both when the wait times out and when the process exits early.
            throw new InvalidOperationException("The server stand-in did not start (is Node.js installed and `npm ci` run in stubs/GameServer?)");
        }

        /// <summary>
        /// The folder is the parent of Application.SourceRoot, extended with "stubs/GameServer".
        /// GetDirectoryName drops the last path segment.
        /// </summary>
        public static string ScriptFolder => Path.Combine(Path.GetDirectoryName(UnityEngine.Application.SourceRoot), "stubs", "GameServer");

        /// <summary>
        /// The environment variable is read once, at type initialisation. The field is public and
        /// writable, so it can be changed later.
        /// </summary>
        public static bool Verbose = Environment.GetEnvironmentVariable("GAME_SERVER_LOG") == "1";

        /// <summary>
        /// Binding to port 0 lets the operating system choose an unused loopback port. The port is
        /// read from the bound endpoint and then released before it is returned.
        /// </summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            // Kill(true) also ends any processes node started. The InvalidOperationException
            // covers a process that exits between the HasExited check and the kill.
            try { if (!process.HasExited) process.Kill(true); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }
}
