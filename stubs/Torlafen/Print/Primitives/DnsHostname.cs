// Stand-in for the maker's printer SDK (Torlafen.Print.Primitives): a printer's host name.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Torlafen.Print.Primitives
{
    public class DnsHostname
    {
        private readonly string _hostName;

        public DnsHostname(string hostName)
        {
            _hostName = hostName;
        }

        /// <summary>
        /// Resolves a bare name or its Bonjour form "NAME.local" to the address of the online network device
        /// announcing it. Answered from the in-memory devices only: no DNS or mDNS query leaves the machine.
        /// </summary>
        /// <exception cref="SocketException">No device announces the name (host not found).</exception>
        public async Task<IPAddress> ResolveIpAddress()
        {
            var name = (_hostName ?? "").TrimEnd('.');
            if (name.EndsWith(".local", StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(0, name.Length - ".local".Length);
            }

            var device = StandInDevices.All.FirstOrDefault(d =>
                d.Network && d.Online && d.Address != null && string.Equals(d.HostName, name, StringComparison.OrdinalIgnoreCase));
            if (device == null)
            {
                throw new SocketException((int)SocketError.HostNotFound);
            }

            return device.Address;
        }

        public override string ToString() => _hostName;
    }
}
