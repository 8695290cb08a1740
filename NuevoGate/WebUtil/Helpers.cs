using System.Net;
using System.Net.Sockets;

namespace WebUtil
{
    internal static class Helpers
    {
        // A port the system reports free on the given address (bound to port 0, then released).
        internal static int FindRandomPort(IPAddress address)
        {
            // Port 0 lets the system choose any free port.
            var listener = new TcpListener(address, 0);
            listener.Start();

            try
            {
                return ((IPEndPoint) listener.LocalEndpoint).Port;
            }
            finally
            {
                // Runs even on the return path, so the port is no longer held once the caller
                // receives it.
                listener.Stop();
            }
        }
    }
}
