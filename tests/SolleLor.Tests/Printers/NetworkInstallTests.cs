using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;
using Torlafen.Common.UI.WPF.Command.Generic;
using Torlafen.Print;
using Torlafen.Print.PrinterDefinitions;
using Xunit;
using static SolleLor.Tests.Printers.PrinterTestBed;

namespace SolleLor.Tests.Printers
{
    [Collection(PrinterDevices.Name)]
    public class NetworkInstallTests
    {
        /// <summary>
        /// Scans only 127.0.0.last and returns the one device found there. Single throws if more
        /// than one turns up, and WaitUntil fails the test after 30 s if none appears, so
        /// Slide(last) must be registered first.
        /// </summary>
        private static async Task<DiscoveredNetworkDeviceViewModel> DiscoverAsync(int last)
        {
            var page = await ScanAsync($"127.0.0.{last}");
            await WaitUntil(() => page.DiscoveredDevices.Count > 0);
            return page.DiscoveredDevices.Single();
        }

        /// <summary>
        /// Runs the command's async body on the thread pool with a null parameter and returns its
        /// bool result. The cast throws for any command that is not an AsyncCommand&lt;object,
        /// bool&gt;.
        /// </summary>
        private static Task<bool> Run(System.Windows.Input.ICommand command) =>
            Task.Run(() => ((AsyncCommand<object, bool>)command).ExecuteAsync(null));

        [Fact]
        public async Task The_host_name_install_waits_until_the_name_resolves()
        {
            Reset();
            // Dynamic is passed explicitly, since Slide defaults to Static.
            var device = Slide(6, DhcpModes.Dynamic);
            var discovered = await DiscoverAsync(6);
            device.Online = false;
            // An offline printer gives no info page; its queue is looked up by its address alone.
            await discovered.RefreshPrintQueueForPrinter();
            Assert.False(discovered.IsInstalled);

            var installer = await Task.Run(() => new HostNameInstallerViewModel(discovered, discovered.Printer.Driver, Trace));
            // A fixed 1.5 s pause gives the installer time to move on; the asserts then show it is
            // still on Discovering with install disabled.
            await Task.Delay(1500);
            Assert.Equal(HostNamePages.Discovering, installer.HostNamePage);
            Assert.False(installer.InstallHostNamePrinterCommand.CanExecute(null));

            device.Online = true;
            // Bringing the device back is enough for the installer to reach Ready by itself. The
            // expected name is the device's HostName SLIDE6 with .local appended.
            await WaitUntil(() => installer.HostNamePage == HostNamePages.Ready);
            Assert.True(installer.InstallHostNamePrinterCommand.CanExecute(null));
            Assert.Equal("SLIDE6.local", discovered.BonjourName);
        }

        [Fact]
        public async Task A_printer_switched_to_dynamic_is_found_again_at_its_new_address()
        {
            Reset();
            var device = Slide(7);
            device.DhcpAddress = "127.0.0.17";
            var discovered = await DiscoverAsync(7);
            var installer = await Task.Run(() => new DynamicIpInstallerViewModel(discovered, discovered.Printer.Driver, Trace));
            Assert.Equal(DynamicIpPages.CurrentStatic, installer.Page);

            Assert.True(await Run(installer.SetPrinterDynamicIpCommand));
            Assert.Equal(SetDynamicIpStates.NewIpNotFound, installer.SetDynamicState);
            Assert.Equal("127.0.0.1-254", installer.IpAddressString);

            Assert.True(await Run(installer.RediscoverPrinterCommand));
            Assert.Equal(DynamicIpPages.ReadyToInstall, installer.Page);
            Assert.Equal("127.0.0.17", discovered.IpAddress.ToString());
            Assert.Equal(DhcpModes.MdnsDhcp, discovered.DhcpMode);

            // The page follows the status of the printer found at the new address.
            Assert.False(discovered.CanSendCommands);
            device.Status = SystemStatus.Ready;
            await ((IDevice)discovered.Printer).UpdateStatusAsync();
            Assert.True(discovered.CanSendCommands);
        }

        // SetupStaticIpViewModel reads this machine's subnet through NetworkUtils, which Mono cannot (PrefixOrigin), so the
        // step it runs is driven here directly.
        [Theory]
        [InlineData("127.0.0.8", true, SetStaticIpStates.Success, DhcpModes.Static)]
        // Loopback answers the ping at any 127.x address, so the address counts as taken.
        [InlineData("127.0.0.9", false, SetStaticIpStates.IpNotAvailable, DhcpModes.MdnsDhcp)]
        public async Task Setting_a_static_address_needs_a_free_address(string address, bool set, SetStaticIpStates state, DhcpModes mode)
        {
            Reset();
            var device = Slide(8, DhcpModes.MdnsDhcp);
            var discovered = await DiscoverAsync(8);
            var states = new List<SetStaticIpStates>();

            // The mask and gateway match what Slide gave the device. ListProgress collects each
            // reported state in order, and the last one is the outcome.
            Assert.Equal(set, await Task.Run(() => discovered.SetPrinterToStaticIpAsync(
                IPAddress.Parse(address), IPAddress.Parse("255.255.255.0"), IPAddress.Parse("127.0.0.1"), new ListProgress(states), CancellationToken.None)));
            Assert.Equal(state, states.Last());
            Assert.Equal(mode, device.DhcpMode);
            Assert.Equal(mode, discovered.DhcpMode);
            Assert.Equal("127.0.0.8", device.IpAddress);
        }

        /// <summary>
        /// Adds each report straight into the caller's list on the reporting thread, unlike
        /// Progress&lt;T&gt;, which posts through a captured context. The list is therefore
        /// complete once the awaited call returns.
        /// </summary>
        private class ListProgress : IProgress<SetStaticIpStates>
        {
            private readonly List<SetStaticIpStates> _states;
            public ListProgress(List<SetStaticIpStates> states) => _states = states;
            public void Report(SetStaticIpStates value) => _states.Add(value);
        }
    }
}
