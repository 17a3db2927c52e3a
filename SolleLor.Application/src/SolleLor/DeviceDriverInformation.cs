using System;
using SolleLor.Devices;

namespace SolleLor
{
    /// <summary>
    /// The driver of a printer model as the manifest offers it; the installed version is read from the
    /// driver store.
    /// </summary>
    public class DeviceDriverInformation : IInstallationInfo
    {
        public DeviceDriverInformation(PrinterModel model, Version version, string hardwareID, InstalledDriverInfo installedDriverInfo)
        {
            Model = model;
            Version = version;
            HardwareID = hardwareID;
            InstalledDriverInfo = installedDriverInfo;
            ShouldInstall = !(GetInstalledVersion() >= Version);
        }

        public PrinterModel Model { get; }
        public Version Version { get; }
        public string HardwareID { get; }
        public InstalledDriverInfo InstalledDriverInfo { get; }
        public bool ShouldInstall { get; set; }

        public Version GetInstalledVersion() => InstalledDriverInfo.GetInstalledVersion();

        /// <summary>
        /// A printer's own driver is required; a supplemental model's driver is optional.
        /// </summary>
        public bool IsComponentRequired(PrinterModel model) => Model == model;
    }
}
