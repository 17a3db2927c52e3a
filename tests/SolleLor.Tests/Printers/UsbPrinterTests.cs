using System.Linq;
using System.Threading.Tasks;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF.Views.PrinterInstall.UsbPages;
using Torlafen.Common.UI.WPF.Command.Generic;
using Torlafen.Print;
using Torlafen.Print.PrinterDefinitions;
using Xunit;
using static SolleLor.Tests.Printers.PrinterTestBed;

namespace SolleLor.Tests.Printers
{
    [Collection(PrinterDevices.Name)]
    public class UsbPrinterTests
    {
        /// <summary>The static-address-over-USB list of the network page, polling.</summary>
        private static async Task<StaticViaUsbDevicesViewModel> ListUsbPrintersAsync()
        {
            // No printer is set up at this address; the scan only brings the page to a state where
            // the USB command can run.
            var page = await ScanAsync("127.0.0.30");
            page.InstallStaticViaUsbCommand.Execute(null);
            return page.StaticViaUsb;
        }

        [Fact]
        public async Task The_usb_list_follows_printers_that_come_and_go()
        {
            Reset();
            // With usb: true, Slide gives the device the print queue "Slide 10" and Ready status.
            var device = Slide(10, usb: true);
            var list = await ListUsbPrintersAsync();
            await WaitUntil(() => list.InstalledPrinters.Count == 1);
            Assert.Equal("Slide 10", list.InstalledPrinters[0].UsbQueueName);
            Assert.Equal(UsbPrinterInstallsStatus.AnyOnline, list.InstallStatus);

            // Offline devices leave InstalledPrinters and the status becomes AllOffline, which
            // differs from the NoneFound reached once the device is removed below.
            device.Online = false;
            await WaitUntil(() => list.InstalledPrinters.Count == 0);
            Assert.Equal(UsbPrinterInstallsStatus.AllOffline, list.InstallStatus);

            device.Online = true;
            await WaitUntil(() => list.InstalledPrinters.Count == 1);

            StandInDevices.Remove(device);
            await WaitUntil(() => list.InstalledPrinters.Count == 0);
            Assert.Equal(UsbPrinterInstallsStatus.NoneFound, list.InstallStatus);
            list.NetworkDiscoveryEnumCommand.Execute(null);
        }

        [Fact]
        public async Task A_usb_printer_that_drops_off_as_its_setup_opens_leaves_the_list_polling()
        {
            Reset();
            var device = Slide(12, usb: true);
            var list = await ListUsbPrintersAsync();
            await WaitUntil(() => list.InstalledPrinters.Count == 1);

            device.Online = false;
            // The device goes offline just before the install command runs for it.
            list.InstallDeviceCommand.Execute(list.InstalledPrinters[0]);

            await WaitUntil(() => list.InstalledPrinters.Count == 0);
            // No installer is left open, and the list keeps polling, which is how the device drops
            // out.
            Assert.Null(list.InstallingPrinter);
            list.NetworkDiscoveryEnumCommand.Execute(null);
        }

        [Fact]
        public async Task A_usb_printer_is_given_its_static_address_over_the_cable()
        {
            Reset();
            // MdnsDhcp makes the installer open on CurrentDynamic, and the Description set next is
            // carried into it.
            var device = Slide(11, DhcpModes.MdnsDhcp, usb: true);
            device.Description = "Lab";
            var list = await ListUsbPrintersAsync();
            await WaitUntil(() => list.InstalledPrinters.Count == 1);
            list.InstallDeviceCommand.Execute(list.InstalledPrinters[0]);
            await WaitUntil(() => list.InstallingPrinter != null);

            var installer = list.InstallingPrinter;
            Assert.Equal(StaticIpViaUSBPages.CurrentDynamic, installer.Page);
            // The proposed static address is the device's current one.
            Assert.Equal("127.0.0.11", installer.StaticIpSettings.IpAddressSetting);
            Assert.Equal("Lab", installer.Description);

            Assert.True(await Task.Run(() => ((AsyncCommand<object, bool>)installer.SetPrinterStaticIpCommand).ExecuteAsync(null)));
            Assert.Equal(StaticIpViaUSBPages.ReadyToInstall, installer.Page);
            Assert.Equal(DhcpModes.Static, device.DhcpMode);
            // The name joins the registration's driver "Slide EVO" with the host name SLIDE11 in
            // parentheses.
            Assert.Equal("Slide EVO (SLIDE11)", installer.PrinterName);
        }
    }
}
