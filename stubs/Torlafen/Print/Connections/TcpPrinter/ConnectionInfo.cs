// Stand-in for the maker's printer SDK (Torlafen.Print.Connections.TcpPrinter): the addresses a TCP connection goes to.
using System;
using System.Net;
using System.Net.Sockets;
using Torlafen.Common.Logging;
using Torlafen.Print.Primitives;

namespace Torlafen.Print.Connections.TcpPrinter
{
    /// <summary>A fixed address. Retries and PingTimeout are kept; the stand-in sends no packet to spend them on.</summary>
    public class SimpleIpConnectionInfo : ITcpConnectionInfo
    {
        public SimpleIpConnectionInfo(IPAddress ipAddress, ITrace trace)
        {
            IpAddress = ipAddress;
        }

        public IPAddress IpAddress { get; }
        public int Retries { get; set; }
        public TimeSpan PingTimeout { get; set; }

        public override string ToString() => $"{IpAddress}";
    }

    /// <summary>A host name, resolved on first use and kept once it resolves.</summary>
    public class CachedDnsConnectionInfo : ITcpConnectionInfo
    {
        private readonly DnsHostname _hostName;
        private readonly ITrace _trace;
        private IPAddress _ipAddress;

        public CachedDnsConnectionInfo(DnsHostname hostName, ITrace trace)
        {
            _hostName = hostName;
            _trace = trace;
        }

        public IPAddress IpAddress
        {
            get
            {
                if (_ipAddress == null)
                {
                    try
                    {
                        _ipAddress = _hostName.ResolveIpAddress().GetAwaiter().GetResult();
                    }
                    catch (SocketException e)
                    {
                        _trace?.Verbose($"Host name did not resolve. [Name: {_hostName}] [Message: {e.Message}]");
                    }
                }

                return _ipAddress;
            }
        }

        public override string ToString() => $"{_hostName}";
    }
}
