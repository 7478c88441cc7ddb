/*
 * Serves one fixed UTF-8 body on a free loopback port from a background thread until it is
 * disposed, and also finds unused ports.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MELauncher.Tests
{
    /// <summary>
    /// Answers every request on 127.0.0.1 with the given body, in place of the launcher's server.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public string Url { get; }

        public LocalServer(string body)
        {
            // The prefix must end with a slash; any path under it, such as testcl.txt, gets the
            // same body.
            Url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            // A background thread, so a GetContext call that is waiting cannot keep the test
            // process alive.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Waits until a request arrives; once Dispose closes the listener this
                        // call throws, which ends the loop.
                        HttpListenerContext context = listener.GetContext();
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // The listener was closed.
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// A local port that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read back and then released.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
