// Stand-in for the maker's printer SDK (Torlafen.Print): registrations, the collection of attached printers and network discovery.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Torlafen.Common.Logging;
using Torlafen.Print.Connections.TcpPrinter;
using Torlafen.Print.Modules;
using Torlafen.Print.Registration;

namespace Torlafen.Print
{
    public interface IRegistration<T>
    {
        IDriverInfo DriverInfo { get; }
        bool IsTypeRegistered(Type type);
        Task<T> ConstructPrinterAsync(TcpPrinterAPI connection, PrintQueueInstance printQueue, ITrace trace);
    }

    public class ConstructorRegistry
    {
        public ConstructorRegistry(IEnumerable<IRegistration<ITorlafenPrinter>> registrations)
        {
            Registrations = registrations.ToList();
        }

        internal List<IRegistration<ITorlafenPrinter>> Registrations { get; }

        /// <summary>The registration of the model with this USB vendor and product ID, or null.</summary>
        public IRegistration<ITorlafenPrinter> GetRegistrationByVidPid(int vid, int pid) =>
            Registrations.OfType<PrinterRegistration>().FirstOrDefault(r => r.Matches(vid, pid));
    }

    public enum RefreshTypes
    {
        Everything
    }

    public interface IPrinterCollection
    {
        event EventHandler<ITorlafenPrinter> PrinterAdded;
        event EventHandler<ITorlafenPrinter> PrinterRemoved;
        IEnumerable<ITorlafenPrinter> GetCollection();
        Task RefreshUsbPrintersAsync();
        Task<IEnumerable<ITorlafenPrinter>> RefreshAllPrintersAsync();
    }

    /// <summary>
    /// The printers of the registered models attached to this machine: those on a USB cable, and with network
    /// discovery those answering on the network. A refresh adds the new ones, removes the gone ones and
    /// updates the status of the rest.
    /// </summary>
    public class PrinterCollection : IPrinterCollection
    {
        private readonly object _sync = new object();
        private readonly Dictionary<object, ITorlafenPrinter> _printers = new Dictionary<object, ITorlafenPrinter>();
        private readonly ConstructorRegistry _registry;
        private readonly NetworkExplorer _explorer;
        private readonly RefreshTypes _refreshType;
        private readonly ITrace _trace;

        internal PrinterCollection(ConstructorRegistry registry, NetworkExplorer explorer, TraceSource traceSource, RefreshTypes refreshType)
        {
            _registry = registry;
            _explorer = explorer;
            _refreshType = refreshType;
            var tracer = new Tracer();
            tracer.AssociateSource(traceSource);
            _trace = tracer;
        }

        public static PrinterCollectionBuilder Builder => new PrinterCollectionBuilder();

        public event EventHandler<ITorlafenPrinter> PrinterAdded;
        public event EventHandler<ITorlafenPrinter> PrinterRemoved;

        public IEnumerable<ITorlafenPrinter> GetCollection()
        {
            lock (_sync)
            {
                return _printers.Values.ToList();
            }
        }

        public Task RefreshUsbPrintersAsync() => RefreshAsync(usb: true, network: false);

        public async Task<IEnumerable<ITorlafenPrinter>> RefreshAllPrintersAsync()
        {
            await RefreshAsync(usb: true, network: _explorer != null);
            return GetCollection();
        }

        private async Task RefreshAsync(bool usb, bool network)
        {
            var queues = new RegistryManager(_trace).GetPrintQueueCollection();
            var found = new Dictionary<object, Func<Task<ITorlafenPrinter>>>();

            if (usb)
            {
                foreach (var device in StandInDevices.All.Where(d => d.Usb))
                {
                    if (_registry.GetRegistrationByVidPid(device.Vid, device.Pid) is PrinterRegistration registration)
                    {
                        found[device] = () => Task.FromResult(registration.ConstructUsbPrinter(device, queues, _trace));
                    }
                }
            }

            if (network)
            {
                foreach (var address in _explorer.FindDevices())
                {
                    var connection = new TcpPrinterAPI(new SimpleIpConnectionInfo(address, _trace), _trace);
                    var info = await connection.TryGetInfoPageAsync(CancellationToken.None);
                    var registration = info == null ? null : _registry.GetRegistrationByVidPid(info.Vid, info.Pid);
                    if (registration != null)
                    {
                        found[address.ToString()] = () => registration.ConstructPrinterAsync(connection, queues.MatchDeviceNameOrIp(info.HostName, address), _trace);
                    }
                }
            }

            List<ITorlafenPrinter> removed, kept;
            List<object> newKeys;
            lock (_sync)
            {
                // USB printers are keyed by their device, network printers by their address.
                var refreshed = _printers.Keys.Where(k => k is StandInDevice ? usb : network).ToList();
                var gone = refreshed.Where(k => !found.ContainsKey(k)).ToList();
                removed = gone.Select(k => _printers[k]).ToList();
                gone.ForEach(k => _printers.Remove(k));
                kept = refreshed.Except(gone).Select(k => _printers[k]).ToList();
                newKeys = found.Keys.Where(k => !_printers.ContainsKey(k)).ToList();
            }

            foreach (var printer in removed)
            {
                _trace.Info($"Printer removed. [Printer: {printer}]");
                PrinterRemoved?.Invoke(this, printer);
            }

            if (_refreshType == RefreshTypes.Everything)
            {
                foreach (var printer in kept)
                {
                    await printer.UpdateStatusAsync();
                }
            }

            foreach (var key in newKeys)
            {
                var printer = await found[key]();
                lock (_sync)
                {
                    _printers[key] = printer;
                }

                _trace.Info($"Printer added. [Printer: {printer}]");
                PrinterAdded?.Invoke(this, printer);
            }
        }
    }

    public class PrinterCollectionBuilder
    {
        private readonly List<IRegistration<ITorlafenPrinter>> _registrations = new List<IRegistration<ITorlafenPrinter>>();
        private NetworkExplorer _explorer;
        private TraceSource _traceSource;
        private RefreshTypes _refreshType = RefreshTypes.Everything;

        internal PrinterCollectionBuilder()
        {
        }

        public PrinterCollectionBuilder FromRegistrations(params IRegistration<ITorlafenPrinter>[] registrations)
        {
            _registrations.AddRange(registrations);
            return this;
        }

        public PrinterCollectionBuilder FromRegistry(ConstructorRegistry registry)
        {
            _registrations.AddRange(registry.Registrations);
            return this;
        }

        public PrinterCollectionBuilder EnableNetworkDiscovery(NetworkExplorer explorer)
        {
            _explorer = explorer;
            return this;
        }

        public PrinterCollectionBuilder WithTracing(TraceSource source)
        {
            _traceSource = source;
            return this;
        }

        public PrinterCollectionBuilder WithRefreshType(RefreshTypes refreshType)
        {
            _refreshType = refreshType;
            return this;
        }

        public IPrinterCollection Build() =>
            new PrinterCollection(new ConstructorRegistry(_registrations), _explorer, _traceSource, _refreshType);
    }

    /// <summary>Finds this machine's address and the printers answering on the network.</summary>
    public class NetworkExplorer
    {
        private readonly ITrace _trace;

        public NetworkExplorer(ITrace trace)
        {
            _trace = trace;
        }

        /// <summary>
        /// This machine's IPv4 address on an interface that is up and has a gateway; where there is none,
        /// the loopback address with a 255.255.255.0 mask. Read from the local interfaces only.
        /// </summary>
        public UnicastIPAddressInformation GetLocalIpAddress()
        {
            var address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetIPProperties())
                .Where(p => p.GatewayAddresses.Count > 0)
                .SelectMany(p => p.UnicastAddresses)
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address));
            _trace?.Verbose($"Local address. [Address: {address?.Address}]");
            return address ?? new LoopbackAddressInformation();
        }

        /// <summary>The addresses at which a device answers: the in-memory devices online on the network.</summary>
        internal IEnumerable<IPAddress> FindDevices() =>
            StandInDevices.All.Where(d => d.Network && d.Online && d.Address != null).Select(d => d.Address).Distinct().ToList();

        private class LoopbackAddressInformation : UnicastIPAddressInformation
        {
            public override IPAddress Address => IPAddress.Loopback;
            public override IPAddress IPv4Mask => IPAddress.Parse("255.255.255.0");
            public override bool IsDnsEligible => false;
            public override bool IsTransient => false;
            public override long AddressPreferredLifetime => long.MaxValue;
            public override long AddressValidLifetime => long.MaxValue;
            public override long DhcpLeaseLifetime => 0;
            public override DuplicateAddressDetectionState DuplicateAddressDetectionState => DuplicateAddressDetectionState.Preferred;
            public override PrefixOrigin PrefixOrigin => PrefixOrigin.WellKnown;
            public override SuffixOrigin SuffixOrigin => SuffixOrigin.WellKnown;
        }
    }
}
