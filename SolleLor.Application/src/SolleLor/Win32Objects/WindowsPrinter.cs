using Torlafen.Common.Logging;

namespace SolleLor.Win32Objects
{
    /// <summary>
    /// A print queue to create through WMI (Win32_Printer). Set the properties, then Put.
    /// </summary>
    public class WindowsPrinter : WmiClassObject
    {
        public WindowsPrinter(ITrace trace) : base("Win32_Printer", trace)
        {
        }

        public string DriverName { get; set; }
        public string PortName { get; set; }
        public string Name { get; set; }
        public string DeviceID { get; set; }
        public bool Network { get; set; }
        public bool Shared { get; set; }

        /// <summary>
        /// Creates the queue, or updates the queue of that name.
        /// </summary>
        public void Put() =>
            PutInstance($"Putting Win32_Printer. [Name: {Name}] [Driver: {DriverName}] [Port: {PortName}]",
                ("DriverName", DriverName), ("PortName", PortName), ("Name", Name), ("DeviceID", DeviceID),
                ("Network", Network), ("Shared", Shared));
    }
}
