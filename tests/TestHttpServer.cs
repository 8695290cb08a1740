/*
 * Starts an HttpListener on a loopback port found by probing, then a background task answers every
 * incoming request with the same status code and UTF-8 body. Dispose closes the listener, which
 * ends the pending GetContextAsync with an exception that the loop catches before returning.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ObsaDex.Tests
{
    // A tiny HttpListener on 127.0.0.1 and a free port that answers each request with the given status and body.
    public sealed class TestHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public TestHttpServer(int status, string body)
        {
            BaseUrl = "http://127.0.0.1:" + FreePort() + "/";
            // HttpListener prefixes must end with a slash, which BaseUrl already includes.
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    // Setting the length before writing sends a fixed-length body rather than a
                    // chunked one.
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public string BaseUrl { get; }

        public static int FreePort()
        {
            // Port 0 lets the operating system choose an unused port, and only the number is kept
            // once the probe stops.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose() => _listener.Close();
    }
}
