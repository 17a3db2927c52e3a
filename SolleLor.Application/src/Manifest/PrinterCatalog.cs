using System.Collections.Generic;
using System.Linq;
using SolleLor.Application.WPF;
using SolleLor.Devices;

namespace SolleLor.Manifest
{
    /// <summary>
    /// The drivers the manifest offers, one per model for the chosen priority.
    /// </summary>
    public class PrinterCatalog
    {
        public PrinterCatalog(InstallerManifest manifest, VersionPriority priority)
        {
            Manifest = manifest;
            Priority = priority;
        }

        public InstallerManifest Manifest { get; }
        public VersionPriority Priority { get; }

        /// <summary>
        /// Throws <see cref="KeyNotFoundException"/> when the manifest has no driver for the model.
        /// </summary>
        public PrinterInformation FromModel(PrinterModel model)
        {
            var entry = InstallerManifest.Choose(Manifest.Document.Printers.Where(p => p.Model == model), Priority, p => p.Priority, p => p.Version)
                ?? throw new KeyNotFoundException($"The installer manifest offers no driver for {model}. [Priority: {Priority}]");
            return new PrinterInformation(new DeviceDriverInformation(model, entry.Version, entry.HardwareID, new InstalledDriverInfo(entry.InfName)));
        }
    }

    /// <summary>
    /// What the manifest offers for one printer model.
    /// </summary>
    public class PrinterInformation
    {
        public PrinterInformation(DeviceDriverInformation driverInstallInformation)
        {
            DriverInstallInformation = driverInstallInformation;
        }

        public DeviceDriverInformation DriverInstallInformation { get; }
    }
}
