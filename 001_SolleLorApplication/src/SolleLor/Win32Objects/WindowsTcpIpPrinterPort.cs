using System;
using System.Management;
using SolleLor.Win32;
using Torlafen.Common.Logging;

namespace SolleLor.Win32Objects
{
    /// <summary>
    /// A standard TCP/IP printer port to create through WMI (Win32_TCPIPPrinterPort). Set the properties,
    /// then Put.
    /// </summary>
    public class WindowsTcpIpPrinterPort : IDisposable
    {
        public WindowsTcpIpPrinterPort(ITrace trace)
        {
            Trace = trace;
        }

        public string Name { get; set; }
        public PrintingProtocols Protocol { get; set; }
        public string HostAddress { get; set; }
        public int PortNumber { get; set; }
        public bool SnmpEnabled { get; set; }

        private ITrace Trace { get; }
        private ManagementClass PortClass { get; set; }

        public void Put()
        {
            PortClass ??= new ManagementClass(WmiScope.Create(), new ManagementPath("Win32_TCPIPPrinterPort"), null);
            using var port = PortClass.CreateInstance();
            port["Name"] = Name;
            port["Protocol"] = (uint)Protocol;
            port["HostAddress"] = HostAddress;
            port["PortNumber"] = (uint)PortNumber;
            port["SNMPEnabled"] = SnmpEnabled;

            Trace.Info($"Putting Win32_TCPIPPrinterPort. [Name: {Name}] [Address: {HostAddress}] [Port: {PortNumber}]");
            port.Put(new PutOptions { Type = PutType.UpdateOrCreate });
        }

        public void Dispose()
        {
            PortClass?.Dispose();
        }
    }
}
