/*
 * Backs the page that scans the local subnet for printers and lists what it finds, then hands off
 * to the install or static-USB sub-pages. The constructor derives the scan range from the
 * machine's own IP address and mask, wires up the commands and sub-view-models, and starts the
 * first scan at once. A scan runs on the thread pool. It resets the counters and creates the
 * cancellation source whose presence IsScanning reports. It then passes the range to
 * NetworkUtils.DiscoverOnlinePrinters, which sends printers and progress back through callbacks. A
 * finally block clears the source so the commands re-enable even when the scan throws. OnPage
 * switches between the device list and the sub-pages, whose ReturnToDevices events bring it back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF.Command.Generic;
using Torlafen.Common.UI.WPF.MVVM;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF.Views.Navigation;
using Torlafen.Print;

namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public class EnumNetworkDevicesVM : ViewModelBase
    {
        private bool foundPrinters;
        private string ipRangeString;
        private InstallNetworkDevicesPages onPage;
        private long scanningTotalIps;
        private int scanningOnlineIps;
        private int scanningPrintersFound;
        private int scanningReturnedIps;
        private NetworkScanStages scanningStage;
        private bool showEddieFirmwareMessage;

        /// <summary>
        /// The scan runs off the UI thread, so changes to DiscoveredDevices go through Dispatch.
        /// </summary>
        private IInteractionService Interaction { get; } = new Win32InteractionService();

        public EnumNetworkDevicesVM(
            IRegistration<ITorlafenPrinter> registration,
            INavigatePages navigator,
            ITrace trace)
        {
            this.Constructors = new ConstructorRegistry(new[] { registration });
            this.Navigator = navigator;
            this.Trace = trace;
            this.SystemInfo = new RegistryManager(this.Trace);
            // Set from the registration; in this class it only decides whether the firmware
            // message is shown after a scan.
            this.IsEddiePrinter = registration.IsTypeRegistered(typeof(IEddiePrinter));

            this.NetworkExplorer = new NetworkExplorer(this.Trace);
            var ipInfo = this.NetworkExplorer.GetLocalIpAddress();
            this.IpRangeString = IpRange.FromSubnet(ipInfo.Address, ipInfo.IPv4Mask).ToString();
            this.DiscoveredDevices = new ObservableCollection<DiscoveredNetworkDeviceViewModel>();
            this.NextPage = this.Navigator.PeekNextPage;

            this.NetworkDeviceInstaller = new NetworkDeviceInstallerVM(registration.DriverInfo, this.Navigator, this.Trace);
            this.NetworkDeviceInstaller.ReturnToDevices += this.Installer_ReturnToDevices;

            this.StaticViaUsb = new StaticViaUsbDevicesViewModel(this.Constructors, this.SystemInfo, Navigator, Trace);
            // Coming back from the static-USB page stops that view-model's work, re-checks
            // Continue and shows the device list again.
            this.StaticViaUsb.ReturnToDevices += (s, a) =>
            {
                this.ContinueCommand.RaiseCanExecuteChanged();
                this.StaticViaUsb.Stop();
                this.OnPage = InstallNetworkDevicesPages.EnumDevices;
            };

            // Rescan, Cancel and Continue all depend on IsScanning, so every change to
            // ScanCancelTokenSource is followed by RaiseCanExecuteChanged on all three.
            this.RescanCommand = new RelayCommand(
            execute: _ => TryScanNetworkDevices(),
            canExecute: _ => !this.IsScanning);

            this.CancelScanCommand = new RelayCommand(
                execute: _ => this.CancelScan(),
                canExecute: _ => this.IsScanning);

            // There is no canExecute, so a device can be chosen for install while the scan is
            // still running.
            this.InstallDeviceCommand = new RelayCommand<DiscoveredNetworkDeviceViewModel>(
                execute: RequestDeviceInstall);

            this.InstallStaticViaUsbCommand = new RelayCommand(
                execute: _ =>
                {
                    this.StaticViaUsb.Start();
                    this.OnPage = InstallNetworkDevicesPages.StaticViaUsb;
                });

            this.SelectDifferentTypeCommand = new RelayCommand(
                execute: _ => this.Navigator.PreviousPage(false));

            this.ContinueCommand = new RelayCommand(
                execute: _ => navigator.NextPage(false),
                canExecute: _ => !this.IsScanning);

            // Starts scanning as soon as the page is constructed, after the commands the scan
            // notifies exist. The user does not have to press Rescan.
            this.TryScanNetworkDevices();
        }

        public ConstructorRegistry Constructors { get; }

        public StaticViaUsbDevicesViewModel StaticViaUsb { get; }

        public ISystemInformation SystemInfo { get; }

        /// <summary>
        /// Set at the start of a scan and cleared in its finally block; IsScanning is derived from
        /// it.
        /// </summary>
        private CancellationTokenSource ScanCancelTokenSource { get; set; }

        private INavigatePages Navigator { get; }

        private NetworkExplorer NetworkExplorer { get; }

        /// <summary>
        /// The most recent scan started; TryScanNetworkDevices checks it so that only one scan runs
        /// at a time.
        /// </summary>
        private Task<bool> ScanDevicesTask { get; set; }

        private ITrace Trace { get; }

        public ICommand CancelScanCommand { get; }

        public ICommand ContinueCommand { get; }

        public ICommand InstallDeviceCommand { get; }

        public ICommand InstallStaticViaUsbCommand { get; }

        public ICommand RescanCommand { get; }

        public ICommand SelectDifferentTypeCommand { get; }

        public NetworkDeviceInstallerVM NetworkDeviceInstaller { get; }

        /// <summary>
        /// A collection of devices we have already found over the network.
        /// </summary>
        public ObservableCollection<DiscoveredNetworkDeviceViewModel> DiscoveredDevices { get; }

        public bool FoundPrinters {
            get => this.foundPrinters;
            set
            {
                this.foundPrinters = value;
                this.OnPropertyChanged(nameof(this.FoundPrinters));
            } }

        public string IpRangeString {
            get => this.ipRangeString;
            set
            {
                this.ipRangeString = value;
                this.OnPropertyChanged(nameof(this.IpRangeString));
            } }

        /// <summary>
        /// Being computed, it raises no change notice by itself; the scan calls OnPropertyChanged
        /// for it whenever the token source is set or cleared.
        /// </summary>
        public bool IsScanning => this.ScanCancelTokenSource != null;

        public bool IsEddiePrinter { get; }

        public InstallerPage? NextPage { get; }

        public InstallNetworkDevicesPages OnPage {
            get => this.onPage;
            set
            {
                this.onPage = value;
                this.OnPropertyChanged(nameof(this.OnPage));
            } }

        public int ScanningOnlineIps {
            get => this.scanningOnlineIps;
            set
            {
                this.scanningOnlineIps = value;
                this.OnPropertyChanged(nameof(this.ScanningOnlineIps));
            } }

        public int ScanningPrintersFound {
            get => this.scanningPrintersFound;
            set
            {
                this.scanningPrintersFound = value;
                this.OnPropertyChanged(nameof(this.ScanningPrintersFound));
                // FoundPrinters follows this count and becomes true once the count is above zero.
                this.FoundPrinters = this.scanningPrintersFound > 0;
            } }

        public int ScanningReturnedIps {
            get => this.scanningReturnedIps;
            set
            {
                this.scanningReturnedIps = value;
                this.OnPropertyChanged(nameof(this.ScanningReturnedIps));
            } }

        public NetworkScanStages ScanningStage {
            get => this.scanningStage;
            set
            {
                this.scanningStage = value;
                this.OnPropertyChanged(nameof(this.ScanningStage));
            } }

        public long ScanningTotalIps {
            get => this.scanningTotalIps;
            set
            {
                this.scanningTotalIps = value;
                this.OnPropertyChanged(nameof(this.ScanningTotalIps));
            } }

        public bool ShowEddieFirmwareMessage {
            get => showEddieFirmwareMessage;
            set
            {
                // Setting the same value again is ignored, so repeated scans raise no extra
                // notification.
                if (showEddieFirmwareMessage == value)
                {
                    return;
                }

                showEddieFirmwareMessage = value;
                this.OnPropertyChanged(nameof(this.ShowEddieFirmwareMessage));
            } }

        private void Installer_ReturnToDevices(object sender, EventArgs e)
        {
            this.ContinueCommand.RaiseCanExecuteChanged();
            this.OnPage = InstallNetworkDevicesPages.EnumDevices;
        }

        private void CancelScan()
        {
            // Only signals the token passed to DiscoverOnlinePrinters; the scan's finally block
            // resets the state when it unwinds.
            this.ScanCancelTokenSource?.Cancel();
        }

        private void RequestDeviceInstall(DiscoveredNetworkDeviceViewModel device)
        {
            // The installer view-model receives the device before the page switches, so the
            // install page opens with it already selected.
            this.NetworkDeviceInstaller.SelectDevice(device);
            this.OnPage = InstallNetworkDevicesPages.InstallDevice;
        }

        private async Task<bool> ScanNetworkDevices()
        {
            Trace.Info($"Starting scan for network devices. [RangeString: {this.IpRangeString}]");

            try
            {
                // The counters are reset first so the view shows a fresh scan; ScanningTotalIps is
                // set once the range text has parsed.
                this.ScanningPrintersFound = 0;
                this.ScanningOnlineIps = 0;
                this.ScanningReturnedIps = 0;
                this.ScanningStage = NetworkScanStages.IpSweep;
                this.ScanCancelTokenSource = new CancellationTokenSource();
                this.OnPropertyChanged(nameof(this.IsScanning));
                this.RescanCommand.RaiseCanExecuteChanged();
                this.CancelScanCommand.RaiseCanExecuteChanged();
                this.ContinueCommand.RaiseCanExecuteChanged();

                // The list is cleared through Dispatch because this method runs on a thread-pool
                // thread.
                Interaction.Dispatch(() => this.DiscoveredDevices.Clear());

                var ipRange = IpAddressCollection.Parse(this.IpRangeString);
                // The total is the sum of each segment's RangeCount, e.g. a single range with
                // 1..254 in the last byte gives 254. A malformed IpRangeString throws here, and
                // the scan ends through the finally block.
                this.ScanningTotalIps = ipRange.Segments.Sum(segment => segment.RangeCount());

                // An async lambda bound to an Action runs fire-and-forget, so the scanner cannot
                // see its failures; the try/catch here logs them instead.
                Action<ITorlafenPrinter> printerFoundCallback = async (printer) =>
                {
                    try
                    {
                        var device = await DiscoveredNetworkDeviceViewModel.BuildFromPrinterAsync(
                                printer,
                                this.Constructors,
                                this.SystemInfo,
                                this.Trace);

                        // A null view-model means the printer is skipped without being counted or
                        // listed.
                        if (device is null)
                        {
                            return;
                        }

                        this.Trace.Info($"Adding discovered device. [Printer: {printer}]");

                        this.ScanningPrintersFound++;

                        this.Interaction.Dispatch(() => this.DiscoveredDevices.Add(device));
                    }
                    catch (Exception e)
                    {
                        this.Trace.Warning(ExceptionMessage.Handled(e, "Printer could not be added to discovered device collection"));
                    }
                };

                // This Progress is created inside Task.Run, where there is no UI synchronization
                // context to capture, so its handler runs on the thread pool.
                var ipProgress = new Progress<Tuple<int, int>>(tuple =>
                {
                    this.ScanningReturnedIps = tuple.Item1;
                    this.ScanningOnlineIps = tuple.Item2;

                    // this will count printers we found from a port scan, but never added because their REST calls failed somewhere
                    // this number is not going to be 100% accurate, but it's good enough for the time being
                    this.ScanningPrintersFound = tuple.Item2;
                });

                // scan for HTTP/TCP services on this network
                await NetworkUtils.DiscoverOnlinePrinters(
                    printerFoundCallback,
                    ipProgress,
                    ipRange,
                    this.Constructors,
                    this.SystemInfo,
                    this.ScanCancelTokenSource.Token,
                    this.Trace);

                this.ScanningStage = NetworkScanStages.RefreshPrinters;

                this.Trace.Info("Printer refresh complete");

                await Task.Delay(500);

                // The firmware message is shown only for Eddie registrations and only before a
                // fixed cutoff date; after that date this branch never runs.
                if (IsEddiePrinter && DateTime.Now < new DateTime(2022, 5, 1))
                {
                    ShowEddieFirmwareMessage = true;
                }

                return true;
            }
            finally
            {
                // Clearing the source sets IsScanning back to false after success, cancellation or
                // an exception, and the notifications below re-enable Rescan and Continue.
                this.ScanCancelTokenSource = null;
                this.OnPropertyChanged(nameof(this.IsScanning));
                this.RescanCommand.RaiseCanExecuteChanged();
                this.CancelScanCommand.RaiseCanExecuteChanged();
                this.ContinueCommand.RaiseCanExecuteChanged();
            }
        }

        private void TryScanNetworkDevices()
        {
            // A new scan starts only when none has run or the previous one has completed, so a
            // Rescan during a scan is ignored even if CanExecute has not refreshed yet.
            if (this.ScanDevicesTask == null || this.ScanDevicesTask.IsCompleted)
            {
                // Task.Run moves the whole scan, including its property updates, off the calling
                // thread; the returned bool is not read in this class.
                this.ScanDevicesTask = Task.Run(async () => await this.ScanNetworkDevices());
            }
        }
    }
}
