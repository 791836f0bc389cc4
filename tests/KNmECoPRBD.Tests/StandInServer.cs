using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KNmECoPRBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server under mono on a free loopback port and keeps what it writes.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public readonly string Port;
        readonly List<string> lines = new List<string>();
        Process process;

        public StandInServer()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        public void Start()
        {
            lock (lines) lines.Clear();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KNmECoPRWCF.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
            process.OutputDataReceived += (sender, e) => { lock (lines) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            WaitFor("Listening on net.tcp://localhost:" + Port + "/IKNmECoPRWCF");
            // Mono's listener loses a connection that comes while the stand-in is closing its first
            // session, so one session is opened, closed and given time to end before the tests.
            Login().Dispose();
            Thread.Sleep(500);
        }

        public void Stop()
        {
            process.Kill();
            process.WaitForExit();
        }

        /// <summary>Waits until the stand-in has written the line, and fails when it doesn't.</summary>
        public void WaitFor(string line)
        {
            for (int i = 0; i < 300; i++)
            {
                lock (lines) if (lines.Contains(line)) return;
                Thread.Sleep(50);
            }
            throw new TimeoutException("The stand-in did not write: " + line);
        }

        /// <summary>Creates the component as the desktop client does and logs in.</summary>
        public KNmECoPR Login(string user = "ana")
        {
            KNmECoPR component = new KNmECoPR();
            component.Set_Appserver("localhost", Port);
            object dataOut;
            string error;
            if (component.ProgramLogin(new object[] { user, "secreta" }, out dataOut, out error) != 0)
                throw new InvalidOperationException(error);
            return component;
        }

        public void Dispose()
        {
            if (!process.HasExited) Stop();
        }
    }
}
