/*
 * Installs a network printer by its Bonjour host name, which first requires that the name
 * resolves. A configure run polls every half second until DiscoverHostName succeeds. If the
 * printer is on a static address, the run then switches it to DHCP, and when the new address is
 * not found, it looks the printer up again by host name. HostNamePage reflects each stage, and
 * IsHostNameDiscoverable gates both the install command and InstallPrinter. TryConfigurePrinter
 * starts at most one run at a time and keeps its task and CancelSource, which Cancel signals.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF.Command;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;
using Torlafen.Print.Modules;
using Torlafen.Print.PrinterDefinitions;
using Torlafen.Print.Primitives;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolleLor.Application.ViewModel
{
    public class HostNameInstallerViewModel : InstallDetailsViewModel
    {
        private bool _isHostNameDiscoverable;
        private HostNamePages _page;
        private SetDynamicIpStates _setDynamic;
        
        /// <summary>
        /// A new source is created for each configure run, so Cancel reaches only the most recent
        /// run.
        /// </summary>
        private CancellationTokenSource CancelSource { get; set; }

        /// <summary>
        /// This action will attempt to rediscover the hostname of the printer. When complete the user can move
        /// forward with the hostname installation.
        /// </summary>
        private Task ConfigurePrinterTask { get; set; }

        public ICommand BrowseToBonjourCommand { get; }

        public ICommand InstallHostNamePrinterCommand { get; }

        public ICommand SwitchToStaticInstallCommand { get; }

        public ICommand TryDiscoverHostNameCommand { get; }

        public HostNamePages HostNamePage
        {
            get => _page;
            set
            {
                Trace.Info($"Updating HostNamePage. [Current: {_page}] [New: {value}]");
                _page = value;
                OnPropertyChanged(nameof(HostNamePage));
            }
        }

        public bool IsHostNameDiscoverable
        {
            get => _isHostNameDiscoverable;
            set
            {
                _isHostNameDiscoverable = value;
                OnPropertyChanged(nameof(IsHostNameDiscoverable));
            }
        }

        public SetDynamicIpStates SetDynamicState
        {
            get => _setDynamic;
            set
            {
                Trace.Info($"Updating Set Dynamic State. [Current: {_setDynamic}] [New: {value}]");
                _setDynamic = value;
                OnPropertyChanged(nameof(SetDynamicState));
            }
        }

        public HostNameInstallerViewModel(
            DiscoveredNetworkDeviceViewModel device,
            IDriverInfo driverInfo, 
            ITrace trace) : base (device, driverInfo, trace)
        {
            // Installing needs both a resolved host name and no validation errors.
            InstallHostNamePrinterCommand = new RelayCommand(_ => OnInstallerRequest(InstallerRequestOptions.StartInstall),
                _ => IsHostNameDiscoverable && !HasErrors);

            // Retry is enabled when no run has started yet (the null task counts as complete
            // through ?? true) or when the last run has finished.
            TryDiscoverHostNameCommand = new RelayCommand(obj => TryConfigurePrinter(),
                _ => ConfigurePrinterTask?.IsCompleted ?? true);

            BrowseToBonjourCommand = new RelayCommand(_ => BrowseToBonjourDownloadPage());

            SwitchToStaticInstallCommand = new RelayCommand(
                _ => OnInstallerRequest(InstallerRequestOptions.SwitchToStatic),
                _ => Device.DhcpMode is DhcpModes.Static);

            // A static printer stops on the CurrentStatic page without discovery, leaving the user
            // to retry or switch to static install. Discovery starts after the commands it
            // notifies exist.
            if (device.DhcpMode is DhcpModes.Static)
            {
                HostNamePage = HostNamePages.CurrentStatic;
            }
            else
            {
                // TryConfigurePrinter is async void, so the constructor returns once the run
                // reaches its first delay, with HostNamePage already set to Discovering.
                TryConfigurePrinter();
            }
        }

        internal override void Cancel()
        {
            // CancelSource is null until a run starts, so on a static printer this does nothing
            // until the user retries.
            CancelSource?.Cancel();
        }

        internal override void InstallPrinter()
        {
            // Installation by host name goes ahead only after resolution has succeeded; otherwise
            // it logs a warning and returns.
            if (!IsHostNameDiscoverable)
            {
                Trace.Warning("Host Name was not discovered. Aborting host name install.");
                return;
            }

            // Passes the device name and the Bonjour name, not an IP address.
            DeviceInstaller.InstallPrinter(DriverInfo, PrinterName, Device.DeviceName, Device.BonjourName);
        }

        private void BrowseToBonjourDownloadPage()
        {
            Process.Start("https://support.apple.com/kb/DL999");
        }

        private async Task ConfigurePrinterAsync(CancellationToken cancel)
        {
            try
            {
                HostNamePage = HostNamePages.Discovering;

                Trace.Info($"Discovering hostname for printer before continuing. [Printer: {Device.Printer}]");

                // The loop has no attempt limit; it ends only when resolution succeeds or the
                // token is cancelled. Each lookup follows a 500 ms delay, so the first check
                // happens half a second after the run starts.
                while (!IsHostNameDiscoverable)
                {
                    cancel.ThrowIfCancellationRequested();

                    await Task.Delay(500, cancel);

                    IsHostNameDiscoverable = await DeviceInstaller.DiscoverHostName(new DnsHostname(Device.BonjourName), Device.IpAddress);
                }

                Trace.Info($"Host name was discovered. [Printer: {Device.Printer}]");

                // Printers already in Dynamic or MdnsDhcp mode need no reconfiguration and go
                // straight to Ready.
                if (Device.DhcpMode is not DhcpModes.Static)
                {
                    HostNamePage = HostNamePages.Ready;
                    return;
                }

                Trace.Info($"DHCP mode currently static. Setting to Dynamic IP config. [Printer: {Device.Printer}]");

                HostNamePage = HostNamePages.SettingDynamic;

                // A Success result goes to Ready, NewIpNotFound triggers a lookup by host name,
                // and any other result shows FailedToSetDynamic.
                var setResult = await Device.SetPrinterToDynamicIpAsync();
                
                if (setResult == SetDynamicIpStates.Success)
                {
                    HostNamePage = HostNamePages.Ready;
                    return;
                }

                if (setResult == SetDynamicIpStates.NewIpNotFound)
                {
                    var foundHostnamePrinter = await Device.RediscoverHostnamePrinter();

                    if (foundHostnamePrinter)
                    {
                        Trace.Info($"Successfully rediscovered host name printer with bonjour hostname. [BonjourName: {Device.BonjourName}]");
                        HostNamePage = HostNamePages.Ready;
                    }
                    else
                    {
                        Trace.Info($"Failed to rediscover host name printer with bonjour hostname. [BonjourName: {Device.BonjourName}]");
                        HostNamePage = HostNamePages.FailedToSetDynamic;
                    }
                }
                else
                {
                    HostNamePage = HostNamePages.FailedToSetDynamic;
                }
            }
            catch (OperationCanceledException)
            {
                Trace.Warning($"Discovery and set Dynamic task cancelled. [Printer: {Device.Printer}]");
                // Cancellation, during the wait or the lookup, shows the failure page instead of
                // leaving Discovering on screen.
                HostNamePage = HostNamePages.FailedToSetDynamic;
            }
        }

        private async void TryConfigurePrinter()
        {
            try
            {
                // A new run starts only when none exists or the previous one has finished.
                // Otherwise this call awaits the run already in progress, so repeated calls never
                // start parallel polling.
                if (ConfigurePrinterTask is null or { IsCompleted: true })
                {
                    // A fresh source is needed for each run because a cancelled
                    // CancellationTokenSource cannot be reset.
                    CancelSource = new CancellationTokenSource();
                    ConfigurePrinterTask = ConfigurePrinterAsync(CancelSource.Token);

                    // Disables the retry command now that a run is pending.
                    TryDiscoverHostNameCommand.RaiseCanExecuteChanged();
                }

                await ConfigurePrinterTask;
            }
            catch (OperationCanceledException) { }
            finally
            {
                // Once the run ends, both commands re-query their enabled state, enabling install
                // if the name resolved and enabling retry again.
                InstallHostNamePrinterCommand.RaiseCanExecuteChanged();
                TryDiscoverHostNameCommand.RaiseCanExecuteChanged();
            } 
        }
    }
}
