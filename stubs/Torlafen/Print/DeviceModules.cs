// Stand-in for the maker's printer SDK (Torlafen.Print): the command interface, device information and error modules of a printer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torlafen.Print.PrinterDefinitions;
using Torlafen.Print.Printers;

namespace Torlafen.Print
{
    public class DeviceInterface
    {
        private readonly StandInPrinter _printer;

        internal DeviceInterface(StandInPrinter printer)
        {
            _printer = printer;
        }

        /// <summary>As of the last status update: online and neither offline nor disabled.</summary>
        public bool CanSendCommands =>
            _printer.IsOnline && _printer.CurrentState != SystemStatus.Offline && _printer.CurrentState != SystemStatus.Disabled;

        /// <summary>
        /// Sends a file to the printer. The stand-in device applies a firmware file whose first line reads
        /// "TARGET VERSION" (e.g. "HC11 2.1.0") by taking on that firmware version.
        /// </summary>
        public async Task<bool> SendFileAsync(string filePath)
        {
            var device = _printer.Reach();
            if (device == null || !CanSendCommands || !File.Exists(filePath))
            {
                return false;
            }

            var parts = (File.ReadLines(filePath).FirstOrDefault() ?? "").Trim().Split(' ');
            if (parts.Length == 2 && Version.TryParse(parts[1], out var version))
            {
                device.Firmware[parts[0]] = version.ToString();
            }

            return true;
        }
    }

    public class DeviceInfoModule
    {
        private readonly StandInPrinter _printer;
        private string _serialNumber;
        private EventHandler _descriptionModified;

        internal DeviceInfoModule(StandInPrinter printer)
        {
            _printer = printer;
        }

        /// <summary>Raised when the device's description changes, whoever changed it.</summary>
        public event EventHandler DescriptionModified
        {
            add
            {
                if (_descriptionModified == null)
                {
                    StandInDevice.DescriptionChanged += Device_DescriptionChanged;
                }

                _descriptionModified += value;
            }
            remove
            {
                _descriptionModified -= value;
                if (_descriptionModified == null)
                {
                    StandInDevice.DescriptionChanged -= Device_DescriptionChanged;
                }
            }
        }

        public async Task<PrinterDescription> GetDescriptionAsync(bool persistent) =>
            new PrinterDescription(_printer.Require().Description ?? "");

        public async Task<bool> SetDescriptionAsync(PrinterDescription description, bool persistent)
        {
            var device = _printer.Reach();
            if (device == null)
            {
                return false;
            }

            device.Description = description.Text;
            return true;
        }

        /// <summary>The serial number, read from the printer on refresh or when not read before.</summary>
        public async Task<string> GetDeviceSerialNumber(bool refresh)
        {
            if (refresh || _serialNumber == null)
            {
                _serialNumber = _printer.Require().SerialNumber;
            }

            return _serialNumber;
        }

        /// <summary>The firmware version the printer reports for a firmware target, or null when it has none.</summary>
        public Version GetFirmwareVersion(string firmwareTarget) =>
            _printer.Require().Firmware.TryGetValue(firmwareTarget, out var version) ? Version.Parse(version) : null;

        private void Device_DescriptionChanged(object sender, EventArgs e)
        {
            if (sender == _printer.Reach())
            {
                _descriptionModified?.Invoke(_printer, EventArgs.Empty);
            }
        }
    }

    public class DeviceErrorsModule
    {
        private readonly StandInPrinter _printer;

        internal DeviceErrorsModule(StandInPrinter printer)
        {
            _printer = printer;
        }

        public IEnumerable<byte> ErrorBytes => _printer.Reach()?.Errors.ToList() ?? new List<byte>();

        public IEnumerable<T> GetAggregateErrors<T>() => ErrorBytes.Select(code => new PrinterError(code)).OfType<T>();
    }
}
