/*
 * Wraps a USB-connected printer for display, holding its description text, the serial number read
 * at creation and its print queue name. FromPrinterAsync queries the description and serial from
 * the printer, then hands them to the constructor. The constructor subscribes to the printer's
 * DescriptionModified event. The handler re-reads the description and assigns it through the
 * private setter, which raises PropertyChanged so bound views update.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Print;
using Torlafen.Print.PrinterDefinitions;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace SolleLor.Application.ViewModel
{
    public class DisplayPrinterStaticViaUsbViewModel : ViewModelBase
    {
        private string _description;
        public ITorlafenPrinter Printer { get; }
        public ITrace Trace { get; }

        public string Description
        {
            get => _description;
            private set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public string RecentSerial { get; }

        public string UsbQueueName { get; }

        public DisplayPrinterStaticViaUsbViewModel(ITorlafenPrinter usbPrinter, PrinterDescription description, string serialNumber, ITrace trace)
        {
            Printer = usbPrinter;
            Trace = trace;
            
            // Only Description can change after construction; RecentSerial and UsbQueueName are
            // read once here and stay fixed.
            Description = description.Text;
            RecentSerial = serialNumber;

            UsbQueueName = Printer.PrintQueue.Instance.QueueName;

            // No code here detaches this handler, so every later description change on this
            // printer reaches this instance.
            Printer.DeviceInfo.DescriptionModified += DeviceInfo_DescriptionModified;
        }

        /// <summary>
        /// Creates a Display Printer Static Via USB ViewModel by getting info from the printer asynchronously.
        /// </summary>
        public static async Task<DisplayPrinterStaticViaUsbViewModel> FromPrinterAsync(ITorlafenPrinter printer, ITrace trace)
        {
            // The two queries run one after the other, not in parallel, and an exception from
            // either propagates to the caller before any view model is built.
            var description = await printer.DeviceInfo.GetDescriptionAsync(true);
            var serialNumber = await printer.DeviceInfo.GetDeviceSerialNumber(true);

            return new DisplayPrinterStaticViaUsbViewModel(printer, description, serialNumber, trace);
        }

        public bool IsOnline()
        {
            return Printer.IsOnline;
        }

        /// <summary>
        /// The handler is async void because event handlers must return void. Fetch errors are
        /// caught below, so a failed refresh only logs a warning and the previous Description stays
        /// on screen.
        /// </summary>
        private async void DeviceInfo_DescriptionModified(object sender, EventArgs e)
        {
            Trace.Info($"Description was modified. Updating. [Printer: {Printer}]");

            try
            {
                Description = (await Printer.DeviceInfo.GetDescriptionAsync(true)).Text;
            }
            catch
            {
                Trace.Warning($"Could not get Description update from printer. [Printer: {Printer}]");
            }
        }
    }
}
