/*
 * Wraps one discovered network printer for the install pages and caches its address, DHCP mode,
 * network settings, names, serial number and description as bindable properties. Instances are
 * made only through BuildFromPrinterAsync, which loads every value with RefreshValuesAsync before
 * handing the object out. The operations that change addressing or find the printer again (static
 * IP, hostname and DHCP rediscovery) can replace Printer with a new object for the same physical
 * device, and then reload the values. The Printer setter moves the StatusChanged and
 * PrintQueueUpdated subscriptions, and the handlers turn those events into CanSendCommands,
 * IsInstalled and QueueName notifications.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using SolleLor.Application.ViewModel;
using Torlafen.Print;
using Torlafen.Print.Connections.TcpPrinter;
using Torlafen.Print.Modules;
using Torlafen.Print.Primitives;
using Torlafen.Print.Printers;
using Torlafen.Print.PrinterDefinitions;
using Torlafen.Print.Registration;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public class DiscoveredNetworkDeviceViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Private: use BuildFromPrinterAsync so values are loaded before use.
        /// </summary>
        private DiscoveredNetworkDeviceViewModel(IHaveNetworkConnection printer, ConstructorRegistry constructors, ISystemInformation systemInfo, ITrace trace)
        {
            Printer = printer;
            Constructors = constructors;
            SystemInfo = systemInfo;
            Trace = trace;
            // The first value is written straight to the field, with no notification; later values
            // arrive through Printer_StatusChanged.
            _canSendCommands = Printer.DeviceInterface.CanSendCommands;
        }

        #endregion Constructors

        #region Fields and Properties

        public ConstructorRegistry Constructors { get; }

        private IHaveNetworkConnection _printer;
        public IHaveNetworkConnection Printer
        {
            get => _printer;
            private set
            {
                // The events follow the printer, so a replaced printer keeps updating
                // CanSendCommands and IsInstalled.
                if (_printer != null)
                {
                    _printer.StatusChanged -= Printer_StatusChanged;
                    _printer.PrintQueueUpdated -= Printer_PrintQueueUpdated;
                }

                _printer = value;
                // The new value must not be null, because handlers are attached to it right after
                // assignment.
                _printer.StatusChanged += Printer_StatusChanged;
                _printer.PrintQueueUpdated += Printer_PrintQueueUpdated;
            }
        }

        public ISystemInformation SystemInfo { get; }
        private ITrace Trace { get; }

        private string _bonjourName;
        public string BonjourName
        {
            get => _bonjourName;
            private set
            {
                _bonjourName = value;
                OnPropertyChanged(nameof(BonjourName));
            }
        }

        private bool _canSendCommands;
        public bool CanSendCommands
        {
            get => _canSendCommands;
            set
            {
                // StatusChanged can fire without a change in this flag, so equal values are
                // dropped and do not raise PropertyChanged.
                if (_canSendCommands == value)
                {
                    return;
                }

                _canSendCommands = value;
                OnPropertyChanged(nameof(CanSendCommands));
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            private set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            private set
            {
                _deviceName = value;
                OnPropertyChanged(nameof(DeviceName));
            }
        }

        private DhcpModes _dhcpMode;
        public DhcpModes DhcpMode
        {
            get => _dhcpMode;
            private set
            {
                _dhcpMode = value;
                OnPropertyChanged(nameof(DhcpMode));
            }
        }

        private IPAddress _ipAddress;
        public IPAddress IpAddress
        {
            get => _ipAddress;
            private set
            {
                _ipAddress = value;
                OnPropertyChanged(nameof(IpAddress));
            }
        }

        /// <summary>
        /// IsInstalled and QueueName are computed from Printer, so they notify only through
        /// Printer_PrintQueueUpdated and RefreshPrintQueueForPrinter.
        /// </summary>
        public bool IsInstalled => Printer.PrintQueue != null;
        public string QueueName => Printer.PrintQueue?.Instance.QueueName;

        private MacAddress _macAddress;
        public MacAddress MacAddress
        {
            get => _macAddress;
            set
            {
                _macAddress = value;
                OnPropertyChanged(nameof(MacAddress));
            }
        }

        private string _serialNumber;
        public string SerialNumber
        {
            get => _serialNumber;
            private set
            {
                _serialNumber = value;
                OnPropertyChanged(nameof(SerialNumber));
            }
        }

        #endregion Fields and Properties

        #region Internal Properties

        /// <summary>
        /// GatewayIP and SubnetMask are loaded from the static settings of the last configuration
        /// read; RecentConfig holds that whole configuration.
        /// </summary>
        internal IPAddress GatewayIP { get; set; }
        internal NetworkConfiguration RecentConfig { get; private set; }
        internal IPAddress SubnetMask { get; set; }

        #endregion Internal Properties

        #region Public Methods

        /// <summary>
        /// Sweeps ipCollection and passes each printer found to FoundPrinter, which compares it
        /// with the current Printer and, on a match, replaces Printer and sets foundMatch.
        /// WaitForMatch polls that flag every 100 ms. If the polling task wins the race, or the
        /// sweep ends with the flag already set, the values are reloaded and true is returned. The
        /// sweep gets default(CancellationToken), so it is never cancelled by this method.
        /// </summary>
        public async Task<bool> RediscoverDhcpPrinter(IpAddressCollection ipCollection)
        {
            Trace.Info($"Sweeping ip addresses to rediscover printer. [Printer: {Printer}]");
            bool foundMatch = false;

            void FoundPrinter(ITorlafenPrinter printer)
            {
                try
                {
                    Trace.Verbose($"Comparing new printer. [Compare: {printer}] [Printer: {Printer}]");
                    // The callback is synchronous, so the comparison is waited on with Result.
                    if (Printer.PhysicalPrinterEquals(printer).Result)
                    {
                        Trace.Info($"Found match for printer. [Printer: {Printer}] [Compare: {printer}]");
                        Printer = printer as IHaveNetworkConnection;
                        foundMatch = true;
                    }
                }
                catch { }
            }

            async Task WaitForMatch(CancellationToken token)
            {
                while (!foundMatch && !token.IsCancellationRequested)
                {
                    await Task.Delay(100);
                }
            }

            // The progress object has no handler attached, so sweep progress is not observed here.
            Progress<Tuple<int, int>> progress = new Progress<Tuple<int, int>>();

            Trace.Info($"Comparing printers for matches. [Printer: {Printer}]");
            var discoveringTask = NetworkUtils.DiscoverOnlinePrinters(FoundPrinter, progress, ipCollection, Constructors, SystemInfo, default(CancellationToken), Trace);

            CancellationTokenSource foundCancel = new CancellationTokenSource();
            Task matchFoundTask = WaitForMatch(foundCancel.Token);
            if (await Task.WhenAny(matchFoundTask, discoveringTask) == matchFoundTask || foundMatch)
            {
                await RefreshValuesAsync();
                return true;
            }
            else
            {
                Trace.Warning($"Could not find a matching printer after switching to Dynamic IP. [Printer: {Printer}]");
                // Without this cancel the WaitForMatch loop would keep polling every 100 ms after
                // the method returns.
                foundCancel.Cancel();
                return false;
            }
        }

        /// <summary>
        /// Resolves BonjourName through DNS and builds a printer over TCP at that name. It is
        /// accepted only if it is the same physical device, in which case Printer is replaced and
        /// the values are reloaded. BonjourName is set only when the last refresh saw a
        /// TcpPrinterAPI connection.
        /// </summary>
        public async Task<bool> RediscoverHostnamePrinter()
        {
            Trace.Info($"Rediscovering printer at host name. [OldPrinter: {Printer}]");
            TcpPrinterAPI api = new TcpPrinterAPI(new CachedDnsConnectionInfo(new DnsHostname(BonjourName), Trace), Trace);
            PrintQueueCollection queueCollection = SystemInfo.GetPrintQueueCollection();

            ITorlafenPrinter newPrinter = await NetworkUtils.ConstructTcpPrinter(api, Constructors, queueCollection, false, Trace);
            if (newPrinter == null)
            {
                Trace.Info("Did not find a valid printer while discovering for hostname.");
                return false;
            }

            if (await Printer.PhysicalPrinterEquals(newPrinter))
            {
                Trace.Info($"Successfully found printer at hostname. [Printer: {newPrinter}]");
                Printer = newPrinter as IHaveNetworkConnection;
                await RefreshValuesAsync();
                return true;
            }
            else
            {
                Trace.Info($"Printer found at hostname for rediscovery was not the same. [OldPrinter: {Printer}] [NewPrinter: {newPrinter}]");
                return false;
            }
        }

        /// <summary>
        /// The two computed properties are notified after the queue refresh, because no
        /// PrintQueueUpdated event is relied on here.
        /// </summary>
        public async Task RefreshPrintQueueForPrinter()
        {
            await NetworkUtils.RefreshPrintQueueForPrinter(Printer, SystemInfo);
            OnPropertyChanged(nameof(IsInstalled));
            OnPropertyChanged(nameof(QueueName));
        }

        /// <summary>
        /// The current Description is passed along with the new text, and the cached Description
        /// changes only when the printer accepted the write.
        /// </summary>
        public async Task<bool> SetPrinterDescription(string descriptionText)
        {
            bool success = await NetworkPrinterSettings.SetDescriptionAsync(Printer, descriptionText, Description, Trace);

            if (success)
            {
                Description = descriptionText;
            }

            return success;
        }

        /// <summary>
        /// Writes the dynamic form of the current configuration, waits 5000 ms and then checks the
        /// same Printer object. If it is no longer online it returns NewIpNotFound. Otherwise the
        /// configuration is read again and the method succeeds only if the mode is MdnsDhcp.
        /// Printer is never replaced here, and any exception becomes UnexpectedException.
        /// </summary>
        public async Task<SetDynamicIpStates> SetPrinterToDynamicIpAsync()
        {
            try
            {
                var networkSettings = Printer.NetworkSettings;
                var networkConfig = await networkSettings.GetNetworkConfiguration(false);
                Trace.Info($"Setting printer to dynamic IP mode. [Printer: {Printer}] [NetworkConfig: {networkConfig}]");
                if (!await networkSettings.SetNetworkConfiguration(networkConfig.GetDynamicConfig(), false))
                {
                    Trace.Info("Failed to set network config to dynamic IP");
                    return SetDynamicIpStates.FailedToSet;
                }

                await Task.Delay(5000);

                //Update and see if still online
                await Printer.UpdateStatusAsync();
                if (!Printer.IsOnline)
                {
                    Trace.Info($"Printer no longer exists at the same IP address after setting dynamic. [Printer: {Printer}] [OldConfig: {networkConfig}]");
                    return SetDynamicIpStates.NewIpNotFound;
                }

                var newConfig = await networkSettings.GetNetworkConfiguration(false);
                // DhcpMode is updated before the check, so the bound value shows the mode actually
                // read even when the result is FailedToSet.
                DhcpMode = newConfig.DhcpMode;
                if (newConfig.DhcpMode != DhcpModes.MdnsDhcp)
                {
                    Trace.Info($"Failed to set network config to dynamic IP. [NewConfig: {newConfig}] [OldConfig: {networkConfig}]");
                    return SetDynamicIpStates.FailedToSet;
                }

                Trace.Info("Successfully set network config to dynamic IP");
                return SetDynamicIpStates.Success;
            }
            catch (Exception ex)
            {
                Trace.Warning(ExceptionMessage.Handled(ex, "Unexpected exception when setting network config of to dynamic ip"));
                return SetDynamicIpStates.UnexpectedException;
            }
        }

        /// <summary>
        /// Delegates to ConfigureForStaticIpAction.Configure and passes progress and cancel
        /// through. On success Printer becomes the object found at the new address and the values
        /// are reloaded; on failure Printer and the cached values stay as they were.
        /// </summary>
        public async Task<bool> SetPrinterToStaticIpAsync(IPAddress staticIp, IPAddress subnetMask, IPAddress gatewayIp, IProgress<SetStaticIpStates> progress, CancellationToken cancel)
        {
            var configStep = await ConfigureForStaticIpAction.Configure(Printer, Constructors, SystemInfo, staticIp, subnetMask, gatewayIp, Trace, progress, cancel);

            if (configStep.Success)
            {
                Printer = configStep.ResultPrinter;
                await RefreshValuesAsync();
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Only printers implementing IHaveNetworkConnection are accepted. The new object is
        /// returned only after RefreshValuesAsync completes, so its properties are filled before
        /// first use.
        /// </summary>
        internal static async Task<DiscoveredNetworkDeviceViewModel> BuildFromPrinterAsync(ITorlafenPrinter printer, ConstructorRegistry constructors, ISystemInformation systemInfo, ITrace trace)
        {
            if (!(printer is IHaveNetworkConnection network))
            {
                throw new InvalidOperationException("Printer must be a network printer to continue.");
            }

            DiscoveredNetworkDeviceViewModel device = new DiscoveredNetworkDeviceViewModel(network, constructors, systemInfo, trace);
            await device.RefreshValuesAsync();
            trace.Info($"Discovered new network printer. [IP: {device.IpAddress}] [Description: {device.Description}] [SerialNumber: {device.SerialNumber}]");
            return device;
        }

        #endregion Internal Methods

        #region Private Methods

        private void Printer_PrintQueueUpdated(object sender, PrintQueueInstance e)
        {
            OnPropertyChanged(nameof(IsInstalled));
            OnPropertyChanged(nameof(QueueName));
        }

        private void Printer_StatusChanged(object sender, EventArgs e)
        {
            CanSendCommands = Printer.DeviceInterface.CanSendCommands;
        }

        private async Task RefreshValuesAsync()
        {
            // All values come from this one instance even if Printer is replaced during the awaits.
            var printer = Printer;
            var networkConfig = await printer.NetworkSettings.GetNetworkConfiguration(true);
            RecentConfig = networkConfig;
            IpAddress = networkConfig.IpAddress;
            DhcpMode = networkConfig.DhcpMode;
            GatewayIP = networkConfig.StaticGatewayIP;
            SubnetMask = networkConfig.StaticSubnetMask;
            MacAddress = printer.NetworkSettings.MacAddressValue;

            // DeviceName and BonjourName are set only for TCP connections; otherwise they keep
            // their earlier values, which are null on a new instance.
            if (printer.Connection is TcpPrinterAPI tcp)
            {
                DeviceName = tcp.CachedInfoPage.Value.HostName;
                // A DeviceName of "printer1" gives "printer1.local", the name
                // RediscoverHostnamePrinter resolves.
                BonjourName = $"{DeviceName}.local";
            }

            // The serial number and description are read after the network values, so a failure
            // here leaves the network properties already updated.
            SerialNumber = await printer.DeviceInfo.GetDeviceSerialNumber(true);
            Description = (await printer.DeviceInfo.GetDescriptionAsync(true)).Text;
        }

        #endregion Private Methods
    }
}
