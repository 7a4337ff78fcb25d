/*
 * Runs the server script as a python3 child process for the whole test collection and routes the
 * program's requests through it as a proxy. The constructor copies the catalogue into the work
 * directory so tests can rewrite it freely, picks a free port, waits for the server to announce
 * itself, and sets the proxy; Dispose kills the process. WaitFor is the polling helper every test
 * uses for asynchronous work.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ComicDown.Model;
using Xunit;

namespace ComicDown.Tests
{
    /// <summary>
    /// Starts stubs/sites/server.py on a free port, on a copy of its catalogue, and points the
    /// program's proxy setting at it.
    /// </summary>
    public class StandIn : IDisposable
    {
        public readonly string Catalogue = System.IO.Path.Combine(WorkDirectory.Path, "catalogue.json");
        public readonly string ReceivedLog = System.IO.Path.Combine(WorkDirectory.Path, "received.txt");
        public readonly int Port;
        readonly Process _server;

        public StandIn()
        {
            // Walks up from the test binary's directory until stubs/sites/server.py is found.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(System.IO.Path.Combine(root, "stubs", "sites", "server.py")))
                root = System.IO.Path.GetDirectoryName(root.TrimEnd('/', '\\'));
            string sites = System.IO.Path.Combine(root, "stubs", "sites");
            File.Copy(System.IO.Path.Combine(sites, "catalogue.json"), Catalogue, true);

            // Binding port 0 lets the operating system choose a free port; it is read and released
            // so server.py can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            _server = Process.Start(new ProcessStartInfo("python3",
                string.Format("\"{0}\" --port {1} --catalogue \"{2}\" --log \"{3}\"", System.IO.Path.Combine(sites, "server.py"), port, Catalogue, ReceivedLog))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks on the server's first stdout line, which must start with "listening", so no
            // test sends a request before it accepts connections.
            Assert.StartsWith("listening", _server.StandardOutput.ReadLine());

            WorkDirectory.InitData();
            NetworkConfig.SetProxy("127.0.0.1", port.ToString(), "", "");
        }

        public void Dispose()
        {
            _server.Kill();
        }

        /// <summary>
        /// Polls until the condition holds, for at most a minute.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Each failed check sleeps 100 ms; after a minute Assert.True throws "timed out",
                // failing the calling test.
                Assert.True(watch.Elapsed < TimeSpan.FromMinutes(1), "timed out");
                System.Threading.Thread.Sleep(100);
            }
        }
    }

    [CollectionDefinition("stand-in")]
    public class StandInCollection : ICollectionFixture<StandIn>
    {
    }
}
