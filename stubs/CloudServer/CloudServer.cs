// Stand-in for the ObsaDex cloud services (token service, storage v6, metadata, asset service, thumbnails,
// presentation shares and media, part 008's cloud library): a small working server over HttpListener on 127.0.0.1
// that keeps its state in memory. Run it alone (`CloudServer.exe --port N`) or start it in-process (`new CloudServer()`).
// Each service lives in its own partial file; a handler joins the route table by carrying a [Route] attribute.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ObsaDex.Stubs
{
    /// <summary>Marks a CloudServer method <c>CloudResponse Name(CloudRequest request)</c> as the handler of a route.
    /// A path segment <c>{name}</c> matches one segment, <c>{*name}</c> the rest of the path.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class RouteAttribute : Attribute
    {
        public RouteAttribute(string method, string pattern)
        {
            Method = method;
            Pattern = pattern;
        }

        public string Method { get; }

        public string Pattern { get; }
    }

    public sealed partial class CloudServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<KeyValuePair<RouteAttribute, MethodInfo>> _routes;
        private readonly object _sync = new object();

        /// <summary>Starts the server on 127.0.0.1 and the given port, or a free one when 0.</summary>
        public CloudServer(int port = 0)
        {
            BaseUrl = "http://127.0.0.1:" + (port == 0 ? FreePort() : port) + "/";
            _routes = typeof(CloudServer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .SelectMany(m => m.GetCustomAttributes<RouteAttribute>().Select(r => new KeyValuePair<RouteAttribute, MethodInfo>(r, m)))
                .OrderByDescending(r => r.Key.Pattern.Split('/').Count(s => !s.StartsWith("{")))
                .ToList();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(() => ListenAsync());
        }

        /// <summary>The server's root, e.g. http://127.0.0.1:5055/ (every service is under it).</summary>
        public string BaseUrl { get; }

        public static int Main(string[] args)
        {
            var port = 5055;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else
                {
                    Console.Error.WriteLine("usage: CloudServer.exe [--port N]");
                    return 2;
                }
            }

            using (var server = new CloudServer(port))
            using (var stop = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                Console.WriteLine("CloudServer listening on " + server.BaseUrl);
                Console.WriteLine("client: " + DefaultClientId + " / " + DefaultClientSecret);
                stop.Wait();
            }

            return 0;
        }

        public void Dispose() => _listener.Close();

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                var _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            CloudResponse response;
            try
            {
                var request = new CloudRequest(context.Request);
                request.User = UserOf(request.BearerToken);
                response = Dispatch(request);
            }
            catch (Exception e)
            {
                response = CloudResponse.Json(500, new { message = e.GetBaseException().Message });
            }

            try
            {
                context.Response.StatusCode = response.Status;
                context.Response.ContentType = response.ContentType;
                context.Response.ContentLength64 = response.Body.Length;
                if (response.Location != null)
                {
                    context.Response.RedirectLocation = response.Location;
                }

                if (context.Request.HttpMethod != "HEAD")
                {
                    context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
                }

                context.Response.Close();
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }

        private CloudResponse Dispatch(CloudRequest request)
        {
            var method = request.Method == "HEAD" ? "GET" : request.Method;
            var pathSegments = request.Path.Trim('/').Split('/');
            var pathMatched = false;
            foreach (var route in _routes)
            {
                var values = Match(route.Key.Pattern, pathSegments);
                if (values == null)
                {
                    continue;
                }

                pathMatched = true;
                if (route.Key.Method == method)
                {
                    request.RouteValues = values;
                    try
                    {
                        return (CloudResponse)route.Value.Invoke(this, new object[] { request });
                    }
                    catch (TargetInvocationException e)
                    {
                        throw e.InnerException;
                    }
                }
            }

            return pathMatched ? CloudResponse.Error(405, "method not allowed") : CloudResponse.Error(404, "no such resource");
        }

        private static Dictionary<string, string> Match(string pattern, string[] pathSegments)
        {
            var patternSegments = pattern.Trim('/').Split('/');
            var values = new Dictionary<string, string>();
            for (var i = 0; i < patternSegments.Length; i++)
            {
                var p = patternSegments[i];
                if (p.StartsWith("{*"))
                {
                    if (i >= pathSegments.Length)
                    {
                        return null;
                    }

                    values[p.Substring(2, p.Length - 3)] = string.Join("/", pathSegments.Skip(i).Select(Uri.UnescapeDataString));
                    return values;
                }

                if (i >= pathSegments.Length)
                {
                    return null;
                }

                if (p.StartsWith("{"))
                {
                    values[p.Substring(1, p.Length - 2)] = Uri.UnescapeDataString(pathSegments[i]);
                }
                else if (!string.Equals(p, pathSegments[i], StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }

            return patternSegments.Length == pathSegments.Length ? values : null;
        }

        private static string NewId() => Guid.NewGuid().ToString("N");
    }
}
