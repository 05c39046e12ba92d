using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace cyravik.Admin.Helpers
{
    public static class PortHelper
    {
        /// <summary>
        /// The first TCP port from startPort on that nothing listens on and that is not reserved.
        /// </summary>
        public static int FreeTcpPort(int startPort, IEnumerable<int> reservedPortNumbers)
        {
            var used = new HashSet<int>(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Select(l => l.Port));
            if (reservedPortNumbers != null)
            {
                used.UnionWith(reservedPortNumbers);
            }
            int port = startPort;
            while (used.Contains(port))
            {
                port++;
            }
            return port;
        }
    }
}
