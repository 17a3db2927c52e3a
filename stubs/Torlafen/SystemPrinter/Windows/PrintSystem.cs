// Stand-in for the Windows print system that the maker's SDK reads: print queues with their attributes, installed drivers and the driver store.
using System;
using System.Collections.Generic;
using System.Linq;
using Torlafen.Print;
using Torlafen.Print.Modules;

namespace Torlafen.SystemPrinter.Windows
{
    /// <summary>
    /// The print queues and drivers of this machine as the stand-in keeps them in memory.
    /// </summary>
    public static class PrintSystem
    {
        /// <summary>PRINTER_ATTRIBUTE_LOCAL: what a freshly created local queue carries.</summary>
        private const uint LocalQueue = 0x40;

        private static readonly object Sync = new object();
        private static readonly List<PrintQueueInfo> Queues = new List<PrintQueueInfo>();
        private static readonly List<DriverStoreInstance> DriverStore = new List<DriverStoreInstance>();
        private static readonly Dictionary<string, Version> InstalledDrivers = new Dictionary<string, Version>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Adds a print queue printing to a port (an address, a host name or a USB port).</summary>
        public static void AddQueue(string name, string portAddress)
        {
            lock (Sync)
            {
                Queues.Add(new PrintQueueInfo(name, portAddress, LocalQueue));
            }
        }

        public static void AddDriverStoreEntry(string driverName, Version version, string directory)
        {
            lock (Sync)
            {
                DriverStore.Add(new DriverStoreInstance(driverName, version, directory));
            }
        }

        public static void SetInstalledDriver(string driverName, Version version)
        {
            lock (Sync)
            {
                InstalledDrivers[driverName] = version;
            }
        }

        internal static List<PrintQueueInfo> GetQueues()
        {
            lock (Sync)
            {
                return Queues.ToList();
            }
        }

        internal static List<DriverStoreInstance> GetDriverStoreEntries(string driverName)
        {
            lock (Sync)
            {
                return DriverStore.Where(d => string.Equals(d.DriverName, driverName, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        internal static Version GetInstalledDriverVersion(string driverName)
        {
            lock (Sync)
            {
                return driverName != null && InstalledDrivers.TryGetValue(driverName, out var version) ? version : null;
            }
        }

        internal static void Clear()
        {
            lock (Sync)
            {
                Queues.Clear();
                DriverStore.Clear();
                InstalledDrivers.Clear();
            }
        }
    }
}
