// Stand-in for the printers the maker's printer SDK talks to: the devices, held in memory and read from a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Torlafen.Print.PrinterDefinitions;
using Torlafen.SystemPrinter.Windows;

namespace Torlafen.Print
{
    /// <summary>
    /// One printer as the stand-in keeps it. It answers over the network at IpAddress when Network and
    /// Online are set, and over its cable when Usb and Online are set.
    /// </summary>
    public class StandInDevice
    {
        private string _description = "";

        public int Vid { get; set; }
        public int Pid { get; set; }
        public bool Usb { get; set; }
        public bool Network { get; set; }
        public string IpAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
        public DhcpModes DhcpMode { get; set; } = DhcpModes.Static;
        /// <summary>The address a DHCP server hands out when the device is set to a dynamic mode; empty keeps its address.</summary>
        public string DhcpAddress { get; set; }
        public string MacAddress { get; set; }
        public string HostName { get; set; }
        public string SerialNumber { get; set; }
        public SystemStatus Status { get; set; } = SystemStatus.IDLE;
        public bool Online { get; set; } = true;
        /// <summary>Firmware version per firmware target name (HC11, PGA, STM32).</summary>
        public Dictionary<string, string> Firmware { get; set; } = new Dictionary<string, string>();
        /// <summary>Name of the Windows print queue installed for the device, if any.</summary>
        public string PrintQueue { get; set; }
        /// <summary>Error codes the device reports.</summary>
        public List<byte> Errors { get; set; } = new List<byte>();

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                DescriptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal static event EventHandler DescriptionChanged;

        internal IPAddress Address => IPAddress.TryParse(IpAddress ?? "", out var ip) ? ip : null;
    }

    /// <summary>A model's registration: its USB/network identity and its driver.</summary>
    public class StandInRegistration
    {
        public string CodeName { get; set; }
        public int Vid { get; set; }
        public int Pid { get; set; }
        public string Driver { get; set; }
        public string Inf { get; set; }
    }

    /// <summary>
    /// The devices and registrations of the stand-in. They are read once from the JSON file named by the
    /// TORLAFEN_DEVICES environment variable; tests clear them and add their own.
    /// </summary>
    public static class StandInDevices
    {
        private const string EnvironmentVariable = "TORLAFEN_DEVICES";

        private static readonly object Sync = new object();
        private static readonly List<StandInDevice> Devices = new List<StandInDevice>();
        private static readonly List<StandInRegistration> Registrations = new List<StandInRegistration>();
        private static bool _loaded;

        private class DataFile
        {
            public List<StandInRegistration> Registrations { get; set; } = new List<StandInRegistration>();
            public List<DriverStoreEntry> DriverStore { get; set; } = new List<DriverStoreEntry>();
            public List<DriverStoreEntry> InstalledDrivers { get; set; } = new List<DriverStoreEntry>();
            public List<StandInDevice> Devices { get; set; } = new List<StandInDevice>();
        }

        private class DriverStoreEntry
        {
            public string Driver { get; set; }
            public string Version { get; set; }
            public string Directory { get; set; }
        }

        /// <summary>Forgets every device, registration, print queue and driver, including those of the file.</summary>
        public static void Clear()
        {
            lock (Sync)
            {
                _loaded = true;
                Devices.Clear();
                Registrations.Clear();
            }

            PrintSystem.Clear();
        }

        /// <summary>Adds a device; a device naming a print queue gets that queue in the print system.</summary>
        public static void Add(StandInDevice device)
        {
            EnsureLoaded();
            lock (Sync)
            {
                Devices.Add(device);
            }

            if (!string.IsNullOrEmpty(device.PrintQueue))
            {
                var port = device.Usb ? "USB" + device.SerialNumber : device.IpAddress;
                PrintSystem.AddQueue(device.PrintQueue, port);
            }
        }

        /// <summary>Takes a device away, as if it were unplugged and carried off.</summary>
        public static void Remove(StandInDevice device)
        {
            lock (Sync)
            {
                Devices.Remove(device);
            }
        }

        public static void AddRegistration(StandInRegistration registration)
        {
            EnsureLoaded();
            lock (Sync)
            {
                Registrations.Add(registration);
            }
        }

        internal static List<StandInDevice> All
        {
            get
            {
                EnsureLoaded();
                lock (Sync)
                {
                    return Devices.ToList();
                }
            }
        }

        internal static bool Contains(StandInDevice device)
        {
            lock (Sync)
            {
                return Devices.Contains(device);
            }
        }

        /// <summary>The device answering at an address over the network, or null.</summary>
        internal static StandInDevice AtAddress(IPAddress address) =>
            All.FirstOrDefault(d => d.Network && d.Online && address.Equals(d.Address));

        internal static StandInRegistration RegistrationFor(string codeName)
        {
            EnsureLoaded();
            lock (Sync)
            {
                return Registrations.FirstOrDefault(r => string.Equals(r.CodeName, codeName, StringComparison.OrdinalIgnoreCase));
            }
        }

        private static void EnsureLoaded()
        {
            lock (Sync)
            {
                if (_loaded)
                {
                    return;
                }

                _loaded = true;
            }

            // Adds the registrations, drivers and devices listed in the file.
            var path = Environment.GetEnvironmentVariable(EnvironmentVariable);
            if (!string.IsNullOrEmpty(path))
            {
                var data = JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(path));
                data.Registrations.ForEach(AddRegistration);
                data.DriverStore.ForEach(d => PrintSystem.AddDriverStoreEntry(d.Driver, Version.Parse(d.Version), d.Directory));
                data.InstalledDrivers.ForEach(d => PrintSystem.SetInstalledDriver(d.Driver, Version.Parse(d.Version)));
                data.Devices.ForEach(Add);
            }
        }
    }
}
