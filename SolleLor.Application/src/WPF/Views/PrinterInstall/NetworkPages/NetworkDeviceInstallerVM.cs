/*
 * Drives the pages for installing one discovered network printer. SelectDevice stores the device,
 * checks whether it shares the default gateway's subnet, chooses a default install mode and shows
 * the mode page. Confirming builds the InstallDetailsViewModel for that mode. That installer's
 * InstallerRequest event then drives what follows: StartInstall finishes the install, and
 * SwitchToStatic rebuilds the installer in StaticIP mode. Page is the value the view reads to know
 * which step to show, and FinishInstallAsync sets it to InstalledSuccessfully or InstallFailed.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF.Views.Navigation;
using Torlafen.Print;
using Torlafen.Print.Modules;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public class NetworkDeviceInstallerVM : ViewModelBase
    {
        public event EventHandler ReturnToDevices;

        private InstallDetailsViewModel _installer;
        private NetworkInstallModes _installMode;
        private NetworkInstallerPages _page;
        private bool _isOnLocalSubnet;

        public NetworkDeviceInstallerVM(IDriverInfo driverInfo, INavigatePages navigator, ITrace trace)
        {
            DriverInfo = driverInfo;
            Trace = trace;
            // Read once here, so a later change in the navigator is not reflected in this
            // property.
            NextPage = navigator.PeekNextPage;
            this.NetworkInstallMode = NetworkInstallModes.HostName;

            // Commands
            ReturnToDeviceSelectionCommand = new RelayCommand(_ =>
            {
                // The current installer, if any, is cancelled before ReturnToDevices is raised.
                this.Installer?.Cancel();
                ReturnToDevices?.Invoke(this, new EventArgs());
            });
            ContinueCommand = new RelayCommand(_ => navigator.NextPage(false));
            // Confirming stays disabled until SelectDevice has stored a device.
            ConfirmInstallModeCommand = new RelayCommand(_ => ConfirmInstall(), _ => this.Device != null);
        }

        private IDriverInfo DriverInfo { get; }
        private ITrace Trace { get; }

        public ICommand ConfirmInstallModeCommand { get; }
        public ICommand ContinueCommand { get; }
        public ICommand ReturnToDeviceSelectionCommand { get; }
        public bool IsOnLocalSubnet
        {
            get { return _isOnLocalSubnet; }
            set 
            { 
                if (value != _isOnLocalSubnet)
                {
                    _isOnLocalSubnet = value;
                    OnPropertyChanged(nameof(IsOnLocalSubnet));
                }
            }
        }
        public InstallDetailsViewModel Installer
        {
            get { return _installer; }
            set
            {
                // The InstallerReady handler moves from the old installer to the new one, so only
                // the current installer can change pages. The change notification is raised even
                // when the same value is set again.
                if (_installer != value)
                {
                    if (_installer != null)
                    {
                        _installer.InstallerRequest -= InstallerReady;
                    }

                    _installer = value;

                    if (value != null)
                    {
                        value.InstallerRequest += InstallerReady;
                    }
                }
                OnPropertyChanged(nameof(Installer));
            }
        }
        public NetworkInstallModes NetworkInstallMode
        {
            get { return _installMode; }
            set 
            { 
                _installMode = value;
                OnPropertyChanged(nameof(NetworkInstallMode));
            }
        }

        public InstallerPage? NextPage { get; }
        public NetworkInstallerPages Page
        {
            get { return _page; }
            set
            {
                _page = value;
                OnPropertyChanged(nameof(Page));
            }
        }

        public MacAddress MacAddress => Device?.MacAddress;
        public string SerialNumber => Device?.SerialNumber;

        private DiscoveredNetworkDeviceViewModel Device { get; set; }

        public void SelectDevice(DiscoveredNetworkDeviceViewModel device)
        {
            // Detaches the previous device's installer so its requests no longer reach this view
            // model; it is not cancelled here.
            this.Installer = null;
            Device = device;

            // Here we want to select the default network install mode for
            // this device. This value should always be hostname until we
            // reach a subnet where this printer would be able to use hostanme
            // to reference the same PC. Since every PC has a different 
            // hostname, this is not a useful feature until we talk about 
            // Static IP Listener printers
            IPAddress subnetMask = NetworkUtils.GetSubnetMask();
            IPAddress gatewayAddress = NetworkUtils.GetDefaultGateway();
            // When no IPv4 gateway is found, GetDefaultGateway gives null and IsInSameSubnet
            // returns false, so the device is treated as off the local subnet.
            IsOnLocalSubnet = NetworkUtils.IsInSameSubnet(Device.IpAddress, gatewayAddress, subnetMask);

            // A device outside the local subnet switches to StaticIP. A local device starts again
            // from HostName, whatever was chosen for the previous device.
            this.NetworkInstallMode = IsOnLocalSubnet ? NetworkInstallModes.HostName : NetworkInstallModes.StaticIP;

            // Both are computed from Device and have no setters, so their change is announced by
            // hand.
            OnPropertyChanged(nameof(MacAddress));
            OnPropertyChanged(nameof(SerialNumber));
            this.Page = NetworkInstallerPages.SelectMode;
        }

        /// <summary>
        /// Builds an installer for the chosen mode; for example, DynamicIP gives a
        /// DynamicIpInstallerViewModel. A mode outside the three listed throws
        /// NotImplementedException. The old installer is cancelled first and then replaced, which
        /// also moves the event subscription.
        /// </summary>
        private void ConfirmInstall()
        {
            if(this.Device == null)
            {
                throw new Exception("No device chosen. Cannot create an installer.");
            }

            InstallDetailsViewModel installer = this.NetworkInstallMode switch
            {
                NetworkInstallModes.DynamicIP => new DynamicIpInstallerViewModel(this.Device, this.DriverInfo, this.Trace),
                NetworkInstallModes.HostName => new HostNameInstallerViewModel(this.Device, this.DriverInfo, this.Trace),
                NetworkInstallModes.StaticIP => new SetupStaticIpViewModel(this.Device, this.DriverInfo, this.Trace),
                _ => throw new NotImplementedException()
            };

            this.Installer?.Cancel();
            this.Installer = installer;
            this.Page = NetworkInstallerPages.SettingUpPrinter;
        }

        /// <summary>
        /// Installs the printer, waits one second and refreshes the device's print queue. It
        /// succeeds only if a print queue is then found. A failure while disabling advanced
        /// printing features is logged and still ends at InstalledSuccessfully, while any other
        /// exception ends at InstallFailed.
        /// </summary>
        private async Task FinishInstallAsync()
        {
            try
            {
                this.Page = NetworkInstallerPages.Installing;
                this.Installer.InstallPrinter();

                // Delay here to ensure that printer has printer settings to read.
                await Task.Delay(1000);

                await Device.RefreshPrintQueueForPrinter();
                if (Device.Printer.PrintQueue != null)
                {
                    try
                    {
                        // Disable the advanced printing features. This will restrict the use of transparent PDFs
                        // sending through Chromium browsers (Chrome, Edge, Chromium), and also prevent the use of
                        // other proprietary file types, like .one which is the OneNote file type.
                        var queueSettings = new Torlafen.SystemPrinter.QueueSettings(Device.Printer.PrintQueue.Instance);
                        var printerAttributes = queueSettings.GetAttributes();
                        // Attributes are written only when the feature is on. The log shows the
                        // old and new registry values in hex.
                        if (printerAttributes.AdvancedPrintingFeaturesEnabled)
                        {
                            var newAttributes = printerAttributes.WithAdvancedPrintingFeatures(false);
                            Trace.Info("Advanced printing features were enabled. Disabling now." +
                                $" [CurrentValue: {printerAttributes.ToRegistryValue():X}]" +
                                $" [Target: {newAttributes.ToRegistryValue():X}]" +
                                $" [PrintQueue: {Device.Printer.PrintQueue}]");
                            queueSettings.SetAttributes(newAttributes);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.Warning(ExceptionMessage.Handled(e, "Failed to disable advanced printing features."));
                    }

                    Trace.Info("Printer installed complete.");
                    this.Page = NetworkInstallerPages.InstalledSuccessfully;
                }
                else
                {
                    Trace.Error("No Print Queue was associated with the installing printer.");
                    this.Page = NetworkInstallerPages.InstallFailed;
                }
            }
            catch (Exception e)
            {
                Trace.Error(ExceptionMessage.Handled(e, "Exception encountered while installing printer."));
                this.Page = NetworkInstallerPages.InstallFailed;
            }
        }

        /// <summary>
        /// Handles requests from the current installer. StartInstall is ignored while the installer
        /// reports errors, which leaves the page unchanged. Other request values do nothing.
        /// </summary>
        private async void InstallerReady(object sender, InstallerRequestOptions e)
        {
            switch (e)
            {
                case InstallerRequestOptions.StartInstall:
                    if (this.Installer.HasErrors)
                    {
                        Trace.Warning("Installer had errors. Cancelling install finish.");
                        return;
                    }
                    await FinishInstallAsync();
                    break;

                case InstallerRequestOptions.SwitchToStatic:
                    // ConfirmInstall cancels the installer that raised this request, replaces it
                    // with a static IP installer and returns the page to SettingUpPrinter.
                    this.NetworkInstallMode = NetworkInstallModes.StaticIP;
                    ConfirmInstall();
                    break;

            }
        }
    }
}
