using System;
using System.Threading;
using System.Threading.Tasks;
using SolleLor.Application.WPF.Views.RegistrationPages;
using Torlafen.Print;
using Xunit;
using static SolleLor.Tests.Printers.PrinterTestBed;

namespace SolleLor.Tests.Printers
{
    [Collection(PrinterDevices.Name)]
    public class SerialNumberTests
    {
        private static IPrinterCollection Printers() =>
            PrinterCollection.Builder.FromRegistrations(PrinterModel.SignatureSlideEVO.GetRegistration()).Build();

        [Theory]
        [InlineData("4101000014", "4101000014")]
        [InlineData("41010-0014", null)]
        public async Task Polling_returns_the_first_printers_serial_number_when_valid(string serialNumber, string expected)
        {
            Reset();
            Slide(14, usb: true).SerialNumber = serialNumber;

            Assert.Equal(expected, await SerialNumberHelper.PollForSerialNumberAsync(Printers(), Trace, CancellationToken.None));
        }

        [Fact]
        public async Task Polling_goes_on_until_a_printer_answers_or_it_is_cancelled()
        {
            Reset();
            var device = Slide(15, usb: true);
            device.Online = false;
            var printers = Printers();

            // The token cancels after 2.5 s. With the only printer offline the poll is still
            // running at that point and ends with TaskCanceledException.
            using (var cancel = new CancellationTokenSource(2500))
            {
                await Assert.ThrowsAsync<TaskCanceledException>(() => SerialNumberHelper.PollForSerialNumberAsync(printers, Trace, cancel.Token));
            }

            // The same collection is polled again with no token, and bringing the device online
            // afterwards ends the poll with the serial Slide built: 41010000 followed by 15.
            var polling = SerialNumberHelper.PollForSerialNumberAsync(printers, Trace, CancellationToken.None);
            device.Online = true;
            Assert.Equal("4101000015", await polling);
        }
    }
}
