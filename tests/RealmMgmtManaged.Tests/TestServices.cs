/*
 * Starts the services in-process on a free loopback port, serving a realm directory the test
 * writes to a temporary file. Also provides an HTML-only error server for failure paths. FreePort
 * serves both, and tests use it for an address where nothing listens.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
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
            // The directory is written before the services are created, because they are handed
            // the file's path.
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
            // Port 0 lets the OS choose a port. The probe stops at once, so the port is only known
            // to be free at the time of the call.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            // Stops the services before deleting the directory file they were given.
            Services.Dispose();
            File.Delete(directoryFile);
        }
    }

    // A web server that answers every request with one HTTP error status and a page that is not JSON, as a gateway in front of a service does.
    internal sealed class ErrorPage : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// HttpListener prefixes must end with a slash, hence the trailing one.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + TestServices.FreePort() + "/";

        public ErrorPage(int status)
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread answers one request at a time. Closing the listener makes
            // GetContext throw, and the empty catch ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // An HTML body with the status number, so a client expecting JSON cannot
                        // parse it.
                        byte[] page = Encoding.UTF8.GetBytes("<html><body><h1>" + status + "</h1></body></html>");
                        context.Response.StatusCode = status;
                        context.Response.ContentType = "text/html";
                        context.Response.OutputStream.Write(page, 0, page.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
