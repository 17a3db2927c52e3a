// Stand-in for the maker's printer SDK (Torlafen.Print.Modules): a model's driver and its copies in the driver store.
using System;
using System.Collections.Generic;
using Torlafen.SystemPrinter.Windows;

namespace Torlafen.Print.Modules
{
    public interface IDriverInfo
    {
        string DriverName { get; }
        string InfName { get; }
        IEnumerable<DriverStoreInstance> GetDriverStoreVersions();
    }

    /// <summary>One copy of a driver in the Windows driver store.</summary>
    public class DriverStoreInstance
    {
        internal DriverStoreInstance(string driverName, Version version, string driverDirectory)
        {
            DriverName = driverName;
            Version = version;
            DriverDirectory = driverDirectory;
        }

        internal string DriverName { get; }
        public Version Version { get; }
        public string DriverDirectory { get; }

        public override string ToString() => $"{DriverName} {Version} ({DriverDirectory})";
    }

    public class PrinterDriverInfo : IDriverInfo
    {
        internal PrinterDriverInfo(string driverName, string infName)
        {
            DriverName = driverName;
            InfName = infName;
        }

        public string DriverName { get; }
        public string InfName { get; }

        public IEnumerable<DriverStoreInstance> GetDriverStoreVersions() => PrintSystem.GetDriverStoreEntries(DriverName);

        /// <summary>The version of the driver Windows has installed, or null when it has none.</summary>
        public Version GetDriverVersion() => PrintSystem.GetInstalledDriverVersion(DriverName);

        public override string ToString() => DriverName;
    }
}
