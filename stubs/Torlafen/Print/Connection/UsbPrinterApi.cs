// Stand-in for the maker's printer SDK (Torlafen.Print.Connection): the connections a printer is reached through.
namespace Torlafen.Print.Connection
{
    /// <summary>How a printer is reached: over TCP or over its USB cable.</summary>
    public abstract class PrinterConnection
    {
        /// <summary>The device answering through this connection now, or null.</summary>
        internal abstract StandInDevice Reach();
    }

    /// <summary>The USB cable to one device; it answers while plugged in (Usb) and switched on (Online).</summary>
    public class UsbPrinterApi : PrinterConnection
    {
        private readonly StandInDevice _device;

        internal UsbPrinterApi(StandInDevice device)
        {
            _device = device;
        }

        internal override StandInDevice Reach() =>
            _device.Usb && _device.Online && StandInDevices.Contains(_device) ? _device : null;

        public override string ToString() => $"USB {_device.SerialNumber}";
    }
}
