using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using IntuitServicesStandIn;

namespace RealmMgmtManaged.Tests
{
    // The Intuit services stand-in, started in-process on a free port over a realm directory the test writes.
    internal sealed class TestServices : IDisposable
    {
        private readonly string directoryFile = Path.GetTempFileName();
        public readonly int Port = FreePort();
        public readonly IntuitServices Services;

        public TestServices(string realmDirectory)
        {
            File.WriteAllText(directoryFile, realmDirectory);
            Services = new IntuitServices(Port, directoryFile);
            Services.Start();
        }

        public string Url(string path)
        {
            return "http://127.0.0.1:" + Port + path;
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            Services.Dispose();
            File.Delete(directoryFile);
        }
    }
}
