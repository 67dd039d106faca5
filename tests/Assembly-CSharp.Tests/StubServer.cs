using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Runs stubs/Server (built next to the tests through the project reference) on a free loopback port
    /// until disposed. Extra arguments go to the server (e.g. "--analytics-out", path).
    /// </summary>
    public sealed class StubServer : IDisposable
    {
        readonly Process process;

        /// <summary>The server's root, "http://127.0.0.1:port/".</summary>
        public string Url { get; }

        public StubServer() : this(new string[0]) { }

        /// <summary>Internal so that xunit sees one public constructor and can make the server a class fixture.</summary>
        internal StubServer(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            start.ArgumentList.Add(ServerDll());
            start.ArgumentList.Add("0");
            foreach (string a in args)
                start.ArgumentList.Add(a);
            process = Process.Start(start);
            string line = process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("Listening on "))
            {
                Dispose();
                throw new InvalidOperationException("Stub server did not start: " + line + process.StandardError.ReadToEnd());
            }
            Url = line.Substring("Listening on ".Length).Trim();
            // The rest of the output is read in the background so the server never blocks on a full pipe.
            process.StandardOutput.ReadToEndAsync();
            process.StandardError.ReadToEndAsync();
        }

        /// <summary>Server.dll in the same build layout as the tests (artifacts folder or in-tree bin).</summary>
        static string ServerDll()
        {
            char s = Path.DirectorySeparatorChar;
            string dir = AppContext.BaseDirectory;
            foreach (string candidate in new[]
            {
                dir.Replace(s + "bin" + s + "Assembly-CSharp.Tests" + s, s + "bin" + s + "Server" + s),
                dir.Replace(s + "tests" + s + "Assembly-CSharp.Tests" + s, s + "stubs" + s + "Server" + s),
            })
            {
                string dll = Path.Combine(candidate, "Server.dll");
                if (File.Exists(dll))
                    return dll;
            }
            throw new FileNotFoundException("Server.dll not found near " + dir);
        }

        /// <summary>Runs frames (the transfers run on other threads) until done() holds; false after the wall-clock limit.</summary>
        public static bool RunFramesUntil(Func<bool> done, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    return false;
                EngineHost.RunFrame();
                Thread.Sleep(2);
            }
            return true;
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                    process.Kill(true);
                process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }
    }
}
