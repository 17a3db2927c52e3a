/*
 * Drives the install of a network printer that should use a DHCP-assigned address, moving the user
 * between pages held in Page while SetDynamicState tracks progress. Both properties raise
 * PropertyChanged on every set. SetPrinterDynamicIpCommand asks the device to switch to dynamic
 * addressing. If the printer cannot be found at its new address, an address range built from its
 * gateway and subnet mask is placed in IpAddressString. RediscoverPrinterCommand then searches the
 * entered range and, on success, moves to ReadyToInstall. Installation uses the device's current
 * IP address.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF.Command.Generic;
using SolleLor.Application.WPF;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;
using Torlafen.Print.Modules;
using Torlafen.Print.PrinterDefinitions;

namespace SolleLor.Application.ViewModel
{
    public class DynamicIpInstallerViewModel : InstallDetailsViewModel
    {
        private string _ipAddressString;
        private DynamicIpPages _page;
        private SetDynamicIpStates _setDynamic;

        public ICommand InstallDynamicIpPrinterCommand { get; }

        public ICommand RediscoverPrinterCommand { get; }

        public ICommand SetPrinterDynamicIpCommand { get; }

        public ICommand SwitchToStaticInstallCommand { get; }

        public string IpAddressString
        {
            get => _ipAddressString;
            set
            {
                if (value != _ipAddressString)
                {
                    _ipAddressString = value;
                    OnPropertyChanged(nameof(IpAddressString));
                }
            }
        }

        public DynamicIpPages Page
        {
            get => _page;
            set
            {
                _page = value;
                OnPropertyChanged(nameof(Page));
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

        public DynamicIpInstallerViewModel(
            DiscoveredNetworkDeviceViewModel device,
            IDriverInfo driverInfo, 
            ITrace trace) : base (device, driverInfo, trace)
        {
            // Printers already in Dynamic or MdnsDhcp mode go straight to ReadyToInstall; any
            // other mode, including Static, starts on CurrentStatic.
            Page = 
                device.DhcpMode is DhcpModes.Dynamic or DhcpModes.MdnsDhcp
                    ? DynamicIpPages.ReadyToInstall
                    : DynamicIpPages.CurrentStatic;

            // Installing is offered only while validation reports no errors.
            InstallDynamicIpPrinterCommand = new RelayCommand(
                _ => OnInstallerRequest(InstallerRequestOptions.StartInstall),
                _ => !HasErrors);

            RediscoverPrinterCommand = new AsyncCommand<object, bool>(RediscoverPrinter);

            SwitchToStaticInstallCommand = new RelayCommand(
                _ => OnInstallerRequest(InstallerRequestOptions.SwitchToStatic),
                _ => Device.DhcpMode is DhcpModes.Static);

            SetPrinterDynamicIpCommand = new AsyncCommand<object, bool>(SetPrinterDynamic);
        }

        /// <summary>
        /// This view model keeps no cancellation source, so Cancel does nothing.
        /// </summary>
        internal override void Cancel()
        {
        }

        internal override void InstallPrinter()
        {
            // The same address string is passed for both of the last two arguments.
            DeviceInstaller.InstallPrinter(DriverInfo, PrinterName, Device.IpAddress.ToString(), Device.IpAddress.ToString());
        }

        private async Task<bool> RediscoverPrinter(object obj)
        {
            // IpAddressString is parsed before the state changes, so if parsing throws,
            // DiscoveringNewIp is never shown.
            var enteredAddress = IpAddressCollection.Parse(IpAddressString);
            SetDynamicState = SetDynamicIpStates.DiscoveringNewIp;

            var foundDevice = await Device.RediscoverDhcpPrinter(enteredAddress);

            if (foundDevice)
            {
                Page = DynamicIpPages.ReadyToInstall;
                SetDynamicState = SetDynamicIpStates.Success;
            }
            else
            {
                // Page is left as it was on failure, so the user stays where the range can be
                // edited and the search retried.
                SetDynamicState = SetDynamicIpStates.NewIpNotFound;
            }

            return foundDevice;
        }

        /// <summary>
        /// Returns true for both Success and NewIpNotFound. Success moves to ReadyToInstall, while
        /// NewIpNotFound leaves Page on SettingDynamic with a suggested range filled in for
        /// rediscovery. Every other state shows SetDynamicFailed and returns false.
        /// </summary>
        private async Task<bool> SetPrinterDynamic(object obj)
        {
            try
            {
                Page = DynamicIpPages.SettingDynamic;
                SetDynamicState = SetDynamicIpStates.SettingDynamicConfig;
                
                var setState = await Device.SetPrinterToDynamicIpAsync();
                // The device's result is copied into SetDynamicState before any branch, so the
                // view shows the exact outcome.
                SetDynamicState = setState;

                if (setState == SetDynamicIpStates.Success)
                {
                    Page = DynamicIpPages.ReadyToInstall;
                    return true;
                }

                if (setState == SetDynamicIpStates.NewIpNotFound)
                {
                    IpAddressString = IpRange.FromSubnet(Device.GatewayIP, Device.SubnetMask).ToString();
                    return true;
                }

                Page = DynamicIpPages.SetDynamicFailed;
                return false;
            }
            finally
            {
                // Runs in finally so the command's enabled state is re-queried even when
                // SetPrinterToDynamicIpAsync throws.
                SetPrinterDynamicIpCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
