/*
 * Launches a python3 child process that runs a stub server on a free loopback port, and blocks
 * until that port accepts TCP connections, exposing its address. The constructor walks up from the
 * test binaries' folder to the folder holding ASM970.sln to find the script, and Dispose stops the
 * process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ASM970.Tests
{
    // xunit fixture: stubs/asc970_server.py on a free port of 127.0.0.1, serving stubs/asc970 or a folder given.
    public class StubServer : IDisposable
    {
        private readonly Process m_proc;

        public string Address { get; private set; }

        public StubServer() : this(null)
        {
        }

        internal StubServer(string folder)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // With no ancestor holding the solution file, GetDirectoryName ends at null and
            // Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "ASM970.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            // Port 0 lets the OS choose a free port, then the listener stops so the script can
            // bind it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Address = "127.0.0.1:" + port;
            string stubs = Path.Combine(root, "stubs");
            m_proc = Process.Start(new ProcessStartInfo("python3",
                "\"" + Path.Combine(stubs, "asc970_server.py") + "\" " + port + " \"" + (folder ?? Path.Combine(stubs, "asc970")) + "\"")
            { UseShellExecute = false });
            // Polls every 100 ms for up to 101 attempts, about ten seconds.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) { }
                    return;
                }
                catch (SocketException)
                {
                    if (i == 100 || m_proc.HasExited)
                    {
                        // The caller never receives the object, so the process is released here.
                        Dispose();
                        throw new InvalidOperationException("stand-in server not started");
                    }
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            if (!m_proc.HasExited)
            {
                m_proc.Kill();
                m_proc.WaitForExit();
            }
            m_proc.Dispose();
        }
    }
}
