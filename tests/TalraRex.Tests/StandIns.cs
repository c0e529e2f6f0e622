using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace TalraRex.Tests
{
    /// <summary>
    /// Starts the stand-ins of stubs/ for the tests and points the program at them.
    /// </summary>
    internal static class StandIns
    {
        public static readonly string Stubs = FindStubs();

        /// <summary>
        /// Runs a stand-in server script with python3 and returns once it prints its first line,
        /// which it does when it listens.
        /// </summary>
        public static Process StartServer(string script, out string firstLine, params string[] arguments)
        {
            var server = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Stubs, script) + "\" \"" + string.Join("\" \"", arguments) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            server.BeginErrorReadLine();
            firstLine = server.StandardOutput.ReadLine();
            return server;
        }

        public static void Stop(Process server)
        {
            server.Kill();
            server.WaitForExit();
        }

        /// <summary>
        /// Puts the stand-in browser first on PATH, noting what it opens in the given file.
        /// </summary>
        public static void UseBrowser(string browserLog)
        {
            Environment.SetEnvironmentVariable("STANDIN_BROWSER_LOG", browserLog);
            string browser = Path.Combine(Stubs, "browser");
            string path = Environment.GetEnvironmentVariable("PATH");
            if (!path.StartsWith(browser + Path.PathSeparator))
            {
                Environment.SetEnvironmentVariable("PATH", browser + Path.PathSeparator + path);
            }
        }

        public static string[] Opened(string browserLog)
        {
            return File.Exists(browserLog) ? File.ReadAllLines(browserLog) : new string[0];
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindStubs()
        {
            var directory = new FileInfo(new Uri(typeof(StandIns).Assembly.CodeBase).LocalPath).Directory;
            while (!Directory.Exists(Path.Combine(directory.FullName, "stubs")))
            {
                directory = directory.Parent;
            }

            return Path.Combine(directory.FullName, "stubs");
        }
    }
}
