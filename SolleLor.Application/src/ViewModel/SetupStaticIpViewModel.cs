/*
 * Drives the static-IP step of installing a discovered network printer. It picks the first page
 * from the device's DHCP mode, seeds the editable address fields, and moves between pages through
 * commands. Edits live in StaticIpSettings, which checks the text as it is typed. SetPrinterStatic
 * sends the parsed values to the device, reports progress through SetStaticState, then reloads the
 * shown address, mask and gateway from Device. InstallPrinter and Cancel are the overrides the
 * base class calls, and Cancel trips the one token that every SetPrinterStatic call shares.
 */
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF.Command.Generic;
using SolleLor.Application.WPF.Views.PrinterInstall;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;
using Torlafen.Print.Modules;
using Torlafen.Print.PrinterDefinitions;
using Torlafen.Common.Logging;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolleLor.Application.ViewModel
{
    public class SetupStaticIpViewModel : InstallDetailsViewModel, IStaticIpInstaller
    {
        public SetupStaticIpViewModel(DiscoveredNetworkDeviceViewModel device, IDriverInfo driverInfo, ITrace trace)
        : base(device, driverInfo, trace)
        {
            IpAddress = Device.IpAddress;
            SubnetMask = Device.SubnetMask;
            GatewayIP = Device.GatewayIP;

            // The editor's mask is the host's subnet mask, not Device.SubnetMask. The host's
            // default gateway is kept only when IsInSameSubnet places it with the printer's
            // address. Otherwise the gateway field starts as an empty string, which StaticIpInput
            // records as EmptyInput and WrongSectionCount, so SetPrinterStaticIpCommand stays
            // disabled until a gateway is typed.
            var primarySubnetMask = NetworkUtils.GetSubnetMask();
            var gateway = NetworkUtils.GetDefaultGateway();
            var primaryGateway = NetworkUtils.IsInSameSubnet(gateway, IpAddress, primarySubnetMask) ? gateway : null;

            StaticIpSettings = new StaticIpInput
            {
                IpAddressSetting = IpAddress.ToString(),
                SubnetMaskSetting = primarySubnetMask.ToString(),
                GatewayIpSetting = primaryGateway?.ToString() ?? ""
            };

            // Any other DHCP mode leaves Page at its current value, which here is still the enum
            // default.
            Page = Device.DhcpMode switch
            {
                DhcpModes.CURRENT_DYNAMIC => StaticInstallerPages.CurrentDynamic,
                DhcpModes.READY_TO_INSTALL => StaticInstallerPages.ReadyToInstall,
                _ => Page
            };

            EditConfigurationCommand = new RelayCommand((_) => Page = StaticInstallerPages.EditConfiguration);
            UseCurrentSettingsCommand = new RelayCommand((_) => Page = StaticInstallerPages.ReadyToInstall);
            // Checks this view model's own HasErrors, not the errors held by StaticIpSettings.
            InstallPrinterCommand = new RelayCommand((_) => OnInstallerRequest(InstallerRequestOptions.StartInstall), (_) => HasErrors is false);
            // Enabled only when the typed settings are valid and differ from Device.RecentConfig,
            // so sending the configuration the device already holds is not offered.
            SetPrinterStaticIpCommand = new AsyncCommand<object, bool>(SetPrinterStatic, (_) =>
            {
                var current = Device.RecentConfig;
                var requestedConfig = StaticIpSettings.GetNetworkConfig(current);

                return !StaticIpSettings.HasErrors && !current.Equals(requestedConfig);
            });
        }

        public StaticIpInput StaticIpSettings { get; }
        public ICommand EditConfigurationCommand { get; }
        public ICommand InstallPrinterCommand { get;  }
        public ICommand SetPrinterStaticIpCommand { get; }
        public ICommand UseCurrentSettingsCommand { get; }

        public IPAddress GatewayIP
        {
            get => _gatewayIp;
            set
            {
                _gatewayIp = value;
                OnPropertyChanged();
            }
        }

        public IPAddress IpAddress
        {
            get => _ipAddress;
            private set
            {
                _ipAddress = value;
                OnPropertyChanged();
            }
        }

        public StaticInstallerPages Page
        {
            get => _page;
            set
            {
                Trace.Info($"Static Installer Page Changed. [Current: {_page}] [New: {value}]");
                _page = value;
                OnPropertyChanged();
            }
        }

        public SetStaticIpStates SetStaticState
        {
            get => _setStatic;
            set
            {
                Trace.Info($"Set Static State changed. [Current: {_setStatic}] [New: {value}]");
                _setStatic = value;
                OnPropertyChanged();
            }
        }


        public IPAddress SubnetMask
        {
            get => _subnetMask;
            set
            {
                _subnetMask = value;
                OnPropertyChanged();
            }
        }

        internal override void Cancel() => CancelSource.Cancel();
        internal override void InstallPrinter() => DeviceInstaller.InstallPrinter(DriverInfo, PrinterName, Device.IpAddress.ToString(), Device.IpAddress.ToString());

        /// <summary>
        /// One source serves the whole life of the view model. Once Cancel runs, the token passed
        /// to every later SetPrinterStatic call is already cancelled.
        /// </summary>
        CancellationTokenSource CancelSource { get; } = new CancellationTokenSource();
        private IPAddress _gatewayIp;

        private IPAddress _ipAddress;

        private StaticInstallerPages _page;
        private SetStaticIpStates _setStatic;

        private IPAddress _subnetMask;

        
        private async Task<bool> SetPrinterStatic(object obj)
        {
            if (StaticIpSettings.HasErrors)
            {
                Trace.Warning("Static IP settings have errors. Cannot set printer to static with these settings.");
                return false;
            }

            var ip = StaticIpSettings.IpAddress;
            var mask = StaticIpSettings.SubnetMask;
            var gateway = StaticIpSettings.GatewayIp;

            try
            {
                Page = StaticInstallerPages.SettingStatic;
                // Progress<T> posts each report to the synchronization context that is current
                // when it is created, so SetStaticState changes are raised there rather than on
                // whatever thread reports.
                var progress = new Progress<SetStaticIpStates>();
                progress.ProgressChanged += (_, state) => SetStaticState = state;

                var result = await Device.SetPrinterToStaticIpAsync(ip, mask, gateway, progress, CancelSource.Token);
                // A failed attempt returns the user to the editor with their input intact. In both
                // cases the fields below are re-read from Device, so the display matches what
                // Device now holds.
                Page = result ? StaticInstallerPages.ReadyToInstall : StaticInstallerPages.EditConfiguration;

                IpAddress = Device.IpAddress;
                SubnetMask = Device.SubnetMask;
                GatewayIP = Device.GatewayIP;

                return result;
            }
            finally
            {
                // Runs even when the device call throws, so the command's enabled state is
                // re-evaluated after every attempt.
                SetPrinterStaticIpCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
