// Stand-in for the maker's printer SDK (Torlafen.Print): the TCP connection to a printer and its info page.
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Torlafen.Common.Logging;
using Torlafen.Print.Connection;

namespace Torlafen.Print
{
    /// <summary>Where a TCP connection finds its printer.</summary>
    public interface ITcpConnectionInfo
    {
        /// <summary>Null when the address cannot be found.</summary>
        IPAddress IpAddress { get; }
    }

    /// <summary>The page a network printer serves about itself.</summary>
    public class InfoPage
    {
        internal InfoPage(int vid, int pid, string hostName)
        {
            Vid = vid;
            Pid = pid;
            HostName = hostName;
        }

        public int Vid { get; }
        public int Pid { get; }
        public string HostName { get; }
    }

    /// <summary>A value read once and kept; read again only when replaced.</summary>
    public class CachedValue<T> where T : class
    {
        private readonly Func<T> _read;
        private T _value;

        internal CachedValue(Func<T> read)
        {
            _read = read;
        }

        public T Value => _value ?? (_value = _read());

        internal void Set(T value) => _value = value;
    }

    /// <summary>
    /// Talks to a printer over TCP. In the stand-in the device answering is the in-memory device at the
    /// address; nothing is sent over the network.
    /// </summary>
    public class TcpPrinterAPI : PrinterConnection
    {
        private readonly ITrace _trace;

        public TcpPrinterAPI(ITcpConnectionInfo connectionInfo, ITrace trace)
        {
            ConnectionInfo = connectionInfo;
            _trace = trace;
            CachedInfoPage = new CachedValue<InfoPage>(ReadInfoPage);
        }

        public ITcpConnectionInfo ConnectionInfo { get; }

        public CachedValue<InfoPage> CachedInfoPage { get; }

        /// <summary>The printer's info page, or null when no printer answers or the token is cancelled.</summary>
        public async Task<InfoPage> TryGetInfoPageAsync(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return null;
            }

            var page = ReadInfoPage();
            if (page != null)
            {
                CachedInfoPage.Set(page);
            }

            return page;
        }

        internal override StandInDevice Reach()
        {
            var address = ConnectionInfo.IpAddress;
            return address == null ? null : StandInDevices.AtAddress(address);
        }

        public override string ToString() => $"TCP {ConnectionInfo}";

        private InfoPage ReadInfoPage()
        {
            var device = Reach();
            if (device == null)
            {
                _trace?.Verbose($"No printer answered. [Address: {ConnectionInfo}]");
                return null;
            }

            return new InfoPage(device.Vid, device.Pid, device.HostName);
        }
    }
}
