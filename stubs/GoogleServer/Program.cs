// Stand-in for Google (OAuth 2.0, Drive v2, userinfo), run alone: mono GoogleServer.exe --port N
using System;
using System.Threading;

namespace GoogleServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int index = Array.IndexOf(args, "--port");
            int port = index >= 0 && index + 1 < args.Length ? int.Parse(args[index + 1]) : 8089;
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (var server = new Server(port))
            {
                Console.WriteLine("Google stand-in listening on " + server.BaseUrl);
                stop.WaitOne();
            }
        }
    }
}
