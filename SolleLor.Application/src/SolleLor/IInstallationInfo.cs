using System;

namespace SolleLor
{
    /// <summary>
    /// One component the installer can put on the machine for a printer: its driver, a software title or a
    /// .NET runtime, with the version the manifest offers.
    /// </summary>
    public interface IInstallationInfo
    {
        /// <summary>
        /// Starts true when the component is not installed at the offered version or newer.
        /// </summary>
        bool ShouldInstall { get; set; }

        Version Version { get; }

        /// <summary>
        /// Null when the component is not installed.
        /// </summary>
        Version GetInstalledVersion();

        bool IsComponentRequired(PrinterModel model);
    }
}
