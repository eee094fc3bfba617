/*
 * Owns the stub process for one test. The constructor picks a port, finds the script, starts
 * python3 and waits for its ready line; Dispose stops the process and waits for it to end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Custom.DemoSF.Tests
{
    /// <summary>
    /// Runs stubs/printer.py on a free TCP port of 127.0.0.1 and, when a device name is given, on a pty linked there.
    /// </summary>
    internal sealed class Printer : IDisposable
    {
        private readonly Process _process;
        public readonly int Port;

        public Printer(string serialDevice)
        {
            // Port 0 lets the OS choose a free port. The listener is stopped so the stub can bind
            // that same number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs/printer.py")))
            {
                // Walks up from the test binaries' folder one parent at a time until it reaches
                // the folder holding stubs/printer.py.
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            ProcessStartInfo start = new ProcessStartInfo("python3", string.Format("{0} --port {1}{2}",
                Path.Combine(dir, "stubs/printer.py"), Port, serialDevice == null ? "" : " --serial " + serialDevice));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            _process = Process.Start(start);
            // Blocks until the stub prints its first line, so a test only proceeds once the stub
            // reports it is up.
            string line = _process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("printer on"))
            {
                throw new InvalidOperationException("stubs/printer.py did not start");
            }
            // Keeps draining stdout so that a full pipe never blocks the stub.
            _process.StandardOutput.ReadToEndAsync();
        }

        public void Dispose()
        {
            // SIGTERM, so that the printer removes its device link
            Process.Start("kill", _process.Id.ToString()).WaitForExit();
            _process.WaitForExit();
        }
    }
}
