using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Ledger.Bridge.Tests
{
    /// <summary>Runs the stand-in application server under Mono on a free loopback port.</summary>
    public sealed class StandInServer : IDisposable
    {
        /// <summary>
        /// Kept across restarts, so bridges set to this port reach each new process.
        /// </summary>
        public readonly string Port = FreePort();
        private Process process;

        public StandInServer()
        {
            Start();
        }

        public static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        /// <summary>Kills the server, dropping every session, and starts a new one on the same port.</summary>
        public void Restart()
        {
            Dispose();
            Start();
        }

        private void Start()
        {
            string exe = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/AppServer/bin/Debug/net48/AppServer.exe");
            process = Process.Start(new ProcessStartInfo("mono", exe + " " + Port) { RedirectStandardInput = true, RedirectStandardOutput = true });
            if (process.StandardOutput.ReadLine() == null)
                throw new InvalidOperationException("The stand-in application server did not start");
            _ = process.StandardOutput.ReadToEndAsync();
        }

        public void Dispose()
        {
            process.Kill();
            // Lets the port free up before Restart reuses it.
            process.WaitForExit();
        }
    }
}
