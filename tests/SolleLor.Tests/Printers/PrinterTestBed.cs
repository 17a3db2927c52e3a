using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;
using Torlafen.Common.Logging;
using Torlafen.Print;
using Torlafen.Print.PrinterDefinitions;
using Xunit;

namespace SolleLor.Tests.Printers
{
    /// <summary>The tests share the stand-in's devices, so they run one at a time.</summary>
    [CollectionDefinition(Name)]
    public class PrinterDevices
    {
        public const string Name = "Printer devices";
    }

    internal class Navigator : INavigatePages
    {
        public ICommand NextPageCommand => null;
        public ICommand PreviousPageCommand => null;
        public InstallerPage? PeekNextPage => InstallerPage.Register;
        public InstallerPage? PeekPreviousPage => InstallerPage.SelectConnectionType;
        public int NextCalls { get; private set; }
        public void NextPage(bool resetViewModel) => NextCalls++;
        public void PreviousPage(bool resetViewModel) { }
    }

    internal static class PrinterTestBed
    {
        public const int Vid = 3944;
        public const int SlidePid = 4101;
        public static readonly ITrace Trace = new NullTracer();

        /// <summary>Empties the stand-in and registers the Signature Slide EVO (and the LX500, for a model the pages do not look for).</summary>
        public static void Reset()
        {
            StandInDevices.Clear();
            StandInDevices.AddRegistration(new StandInRegistration { CodeName = "SignatureSlideEVO", Vid = Vid, Pid = SlidePid, Driver = "Slide EVO", Inf = "slide.inf" });
            StandInDevices.AddRegistration(new StandInRegistration { CodeName = "LX500", Vid = Vid, Pid = 4200, Driver = "LX500", Inf = "lx500.inf" });
        }

        /// <summary>An online Signature Slide EVO on the network at 127.0.0.last.</summary>
        public static StandInDevice Slide(int last, DhcpModes mode = DhcpModes.Static, bool usb = false)
        {
            var device = new StandInDevice
            {
                Vid = Vid, Pid = SlidePid, Network = true, Usb = usb,
                IpAddress = $"127.0.0.{last}", SubnetMask = "255.255.255.0", Gateway = "127.0.0.1", DhcpMode = mode,
                HostName = $"SLIDE{last}", SerialNumber = $"41010000{last:00}", MacAddress = $"02:00:00:00:00:{last:X2}",
                Status = usb ? SystemStatus.Ready : SystemStatus.IDLE, PrintQueue = usb ? $"Slide {last}" : null
            };
            StandInDevices.Add(device);
            return device;
        }

        /// <summary>The network page after it swept the range (the sweep of this machine's subnet at construction comes first).</summary>
        public static async Task<EnumNetworkDevicesVM> ScanAsync(string range)
        {
            // Built off the test's synchronization context, as on the UI thread of the program the view models dispatch to themselves.
            var page = await Task.Run(() => new EnumNetworkDevicesVM(PrinterModel.SignatureSlideEVO.GetRegistration(), new Navigator(), Trace));
            await WaitUntil(() => page.ScanningStage == NetworkScanStages.RefreshPrinters && !page.IsScanning);

            var scanningChanges = 0;
            page.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(page.IsScanning))
                {
                    Interlocked.Increment(ref scanningChanges);
                }
            };
            page.IpRangeString = range;
            page.RescanCommand.Execute(null);
            await WaitUntil(() => scanningChanges >= 2);
            return page;
        }

        public static async Task WaitUntil(Func<bool> condition, int timeoutMilliseconds = 30000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < timeoutMilliseconds, "Timed out waiting.");
                await Task.Delay(50);
            }
        }
    }
}
