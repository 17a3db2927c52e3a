/*
 * Creates or updates a TCP/IP printer port through WMI. The caller sets the properties, then Put
 * passes them with a log line to the base class's PutInstance.
 */
using SolleLor.Win32;
using Torlafen.Common.Logging;

namespace SolleLor.Win32Objects
{
    /// <summary>
    /// A standard TCP/IP printer port to create through WMI (Win32_TCPIPPrinterPort). Set the properties,
    /// then Put.
    /// </summary>
    public class WindowsTcpIpPrinterPort : WmiClassObject
    {
        public WindowsTcpIpPrinterPort(ITrace trace) : base("Win32_TCPIPPrinterPort", trace)
        {
        }

        public string Name { get; set; }
        public PrintingProtocols Protocol { get; set; }
        public string HostAddress { get; set; }
        public int PortNumber { get; set; }
        public bool SnmpEnabled { get; set; }

        /// <summary>
        /// Protocol and PortNumber are cast to uint for the unsigned WMI properties, and an
        /// existing port with the same key is updated rather than duplicated.
        /// </summary>
        public void Put() =>
            PutInstance($"Putting Win32_TCPIPPrinterPort. [Name: {Name}] [Address: {HostAddress}] [Port: {PortNumber}]",
                ("Name", Name), ("Protocol", (uint)Protocol), ("HostAddress", HostAddress), ("PortNumber", (uint)PortNumber),
                ("SNMPEnabled", SnmpEnabled));
    }
}
