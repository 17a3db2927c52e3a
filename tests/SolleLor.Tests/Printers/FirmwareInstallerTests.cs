/*
 * Tests the firmware installer against a device from PrinterTestBed's Slide. The installer sends
 * HC11 firmware only when the installed version is older than the wanted 2.0, then checks the
 * version the printer reports. Each case resets the test bed, sets the device's installed HC11
 * version, finds the printer through a printer collection and may write a firmware file into a
 * temporary folder. The reported UpdateStates and the device's final firmware are compared with
 * the row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Operations.Firmware;
using Torlafen.Print;
using Xunit;
using static SolleLor.Tests.Printers.PrinterTestBed;

namespace SolleLor.Tests.Printers
{
    /// <summary>
    /// Being in the PrinterDevices collection keeps these tests from running alongside other tests
    /// in the same collection.
    /// </summary>
    [Collection(PrinterDevices.Name)]
    public class FirmwareInstallerTests
    {
        private class ListProgress : IProgress<InstallFirmwareProgress>
        {
            public List<UpdateStates> States { get; } = new List<UpdateStates>();
            public void Report(InstallFirmwareProgress value) => States.Add(value.Event);
        }

        /// <summary>
        /// With 2.1 installed, nothing is sent. With 1.0, a file holding HC11 2.0 is sent and
        /// verified, while one holding 1.5 is sent but fails the check, and a missing file leaves
        /// 1.0 and ends in Error.
        /// </summary>
        [Theory]
        [InlineData("2.1", null, true, "2.1", "Installing Done")]
        [InlineData("1.0", "HC11 2.0", true, "2.0", "Installing Verifying Done")]
        [InlineData("1.0", "HC11 1.5", false, "1.5", "Installing Verifying Error")]
        [InlineData("1.0", null, false, "1.0", "Installing Error")]
        public async Task Firmware_is_sent_only_when_older_and_checked_after(string installed, string file, bool result, string after, string states)
        {
            // Reset runs first, so each case starts from the test bed's initial state before
            // adding its device.
            Reset();
            var device = Slide(12, usb: true);
            device.Status = SystemStatus.IDLE;
            device.Firmware["HC11"] = installed;
            var printers = PrinterCollection.Builder.FromRegistrations(PrinterModel.SignatureSlideEVO.GetRegistration()).Build();
            var printer = (await printers.RefreshAllPrintersAsync()).Single();

            var folder = Path.Combine(Path.GetTempPath(), "SolleLorFirmware" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                if (file != null)
                {
                    // In these cases the file's text is what the device ends up reporting, for
                    // example "HC11 2.0" leaves 2.0 installed.
                    File.WriteAllText(Path.Combine(folder, "slide.fzp"), file);
                }

                var installer = new FirmwareInstaller(new FirmwareVersionChecker(printer, FirmwareUpdateTypes.HC11, DeviceLevel.Printer), Trace);
                var progress = new ListProgress();

                Assert.Equal(result, await installer.InstallAsync(folder, new Version(2, 0), progress));
                Assert.Equal(states, string.Join(" ", progress.States));
                Assert.Equal(after, device.Firmware["HC11"]);
            }
            finally
            {
                // The folder is deleted even when an assert fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
