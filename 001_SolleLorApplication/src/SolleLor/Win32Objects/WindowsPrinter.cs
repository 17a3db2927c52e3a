using System;
using System.Management;
using Torlafen.Common.Logging;

namespace SolleLor.Win32Objects
{
    /// <summary>
    /// A print queue to create through WMI (Win32_Printer). Set the properties, then Put.
    /// </summary>
    public class WindowsPrinter : IDisposable
    {
        public WindowsPrinter(ITrace trace)
        {
            Trace = trace;
        }

        public string DriverName { get; set; }
        public string PortName { get; set; }
        public string Name { get; set; }
        public string DeviceID { get; set; }
        public bool Network { get; set; }
        public bool Shared { get; set; }

        private ITrace Trace { get; }
        private ManagementClass PrinterClass { get; set; }

        /// <summary>
        /// Creates the queue, or updates the queue of that name.
        /// </summary>
        public void Put()
        {
            PrinterClass ??= new ManagementClass(WmiScope.Create(), new ManagementPath("Win32_Printer"), null);
            using var printer = PrinterClass.CreateInstance();
            printer["DriverName"] = DriverName;
            printer["PortName"] = PortName;
            printer["Name"] = Name;
            printer["DeviceID"] = DeviceID;
            printer["Network"] = Network;
            printer["Shared"] = Shared;

            Trace.Info($"Putting Win32_Printer. [Name: {Name}] [Driver: {DriverName}] [Port: {PortName}]");
            printer.Put(new PutOptions { Type = PutType.UpdateOrCreate });
        }

        public void Dispose()
        {
            PrinterClass?.Dispose();
        }
    }
}
