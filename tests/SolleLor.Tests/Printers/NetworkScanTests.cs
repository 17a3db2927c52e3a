/*
 * Checks that a range scan lists only the reachable printers of the page's model. Of the devices
 * set up, the Slides at 2 and 3 are online inside the range, 5 is offline, 40 lies outside, and 4
 * is another model.
 */
using System.Linq;
using System.Threading.Tasks;
using Torlafen.Print;
using Xunit;
using static SolleLor.Tests.Printers.PrinterTestBed;

namespace SolleLor.Tests.Printers
{
    [Collection(PrinterDevices.Name)]
    public class NetworkScanTests
    {
        [Fact]
        public async Task The_scan_lists_the_printers_of_the_model_answering_in_the_range()
        {
            Reset();
            Slide(2);
            Slide(3);
            Slide(5).Online = false;
            Slide(40);
            // Pid 4200 is the LX500 registration added by Reset, a model the scan page does not
            // look for.
            StandInDevices.Add(new StandInDevice { Vid = Vid, Pid = 4200, Network = true, IpAddress = "127.0.0.4", SerialNumber = "4200000004" });

            var page = await ScanAsync("127.0.0.1-20");

            Assert.Equal(20, page.ScanningTotalIps);
            // A found printer is added by a callback the sweep does not wait for.
            await WaitUntil(() => page.DiscoveredDevices.Count >= 2);
            Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, page.DiscoveredDevices.Select(d => d.IpAddress.ToString()).OrderBy(ip => ip));
            Assert.True(page.FoundPrinters);
            Assert.Equal("SLIDE2", page.DiscoveredDevices.Single(d => d.SerialNumber == "4101000002").DeviceName);
        }
    }
}
