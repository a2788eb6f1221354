// The start: `dotnet run --project player [-- --script FILE] [--set "NAME"] [--scene NAME]`. It starts the server
// stand-in (unless GAME_SERVER_URL names a running one), boots the game, then reads typed commands
// from standard input or the script file.
using System;
using System.IO;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Entry point. It parses the flags, uses or starts a game server, boots the game, then runs
    /// one command per input line until the input ends or the application asks to quit.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Each flag only counts when a value follows it. Unknown arguments are ignored, and a
        /// repeated flag keeps its last value.
        /// </summary>
        public static int Main(string[] args)
        {
            string script = null, setName = null, sceneName = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--script" && i + 1 < args.Length) script = args[++i];
                else if (args[i] == "--set" && i + 1 < args.Length) setName = args[++i];
                else if (args[i] == "--scene" && i + 1 < args.Length) sceneName = args[++i];
            }

            string serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            GameServerProcess server = null;
            if (string.IsNullOrEmpty(serverUrl))
            {
                string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
                server = new GameServerProcess(string.IsNullOrEmpty(port) ? 8765 : int.Parse(port));
                serverUrl = server.Url;
            }

            // The finally block disposes a server started here, whether the loop ends normally or
            // an uncaught exception leaves Main.
            try
            {
                Boot.Start(serverUrl, setName, sceneName);
                // Settle runs once, after boot and before the first command is read.
                Commands.Settle();
                TextReader input = script != null ? new StreamReader(script) : Console.In;
                string line;
                // The quit request is checked before each read, so a command that quits ends the
                // loop without reading another line.
                while (!Application.QuitRequested && (line = input.ReadLine()) != null)
                {
                    // Only script input is echoed, prefixed "> ", so a transcript shows each
                    // command before its output. Blank lines and lines starting with "#" are not
                    // echoed but are still passed to Commands.Run.
                    if (script != null && line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) Console.WriteLine("> " + line);
                    try
                    {
                        // A null result prints nothing. Flushing after every command keeps piped
                        // output in step with the input.
                        string output = Commands.Run(line);
                        if (output != null) Console.WriteLine(output);
                        Console.Out.Flush();
                    }
                    catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is System.Reflection.TargetInvocationException)
                    {
                        // A TargetInvocationException comes from a reflected call and wraps the
                        // real error, so its inner exception is reported. GAME_DEBUG=1 prints the
                        // full exception instead of only the message. Exception types outside the
                        // filter leave Main, and the finally block still runs.
                        Exception cause = e.InnerException ?? e;
                        Console.WriteLine("! " + (Environment.GetEnvironmentVariable("GAME_DEBUG") == "1" ? cause.ToString() : cause.Message));
                    }
                }
                // The exit code is 0 even when individual commands printed "!" errors.
                return 0;
            }
            finally
            {
                server?.Dispose();
            }
        }
    }
}
