using System;
using Torlafen.Print;

namespace SolleLor
{
    /// <summary>
    /// Reads the firmware version a printer reports for one firmware target.
    /// </summary>
    public class FirmwareVersionChecker
    {
        public FirmwareVersionChecker(ITorlafenPrinter printer, FirmwareUpdateTypes firmwareTarget, DeviceLevel level)
        {
            Printer = printer;
            FirmwareTarget = firmwareTarget;
            Level = level;
        }

        public ITorlafenPrinter Printer { get; }
        public FirmwareUpdateTypes FirmwareTarget { get; }

        /// <summary>
        /// Whether the firmware belongs to the printer itself or to an attached device such as an autoloader.
        /// </summary>
        public DeviceLevel Level { get; }

        /// <summary>
        /// The installed version, or null when the printer reports none for the target.
        /// </summary>
        public Version GetVersion() => Printer.DeviceInfo.GetFirmwareVersion(FirmwareTarget.ToString());
    }
}
