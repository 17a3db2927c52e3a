/*
 * Installs a network printer on the local Windows machine, and separately checks that a DNS name
 * points at an expected address. InstallPrinter drives the install in order. It picks the newest
 * driver-store copy of the driver and registers it with the print system when the installed one is
 * older or absent. It then creates a raw TCP/IP port unless one of that name already exists, and
 * finally creates the print queue bound to that driver and port. The driver, port and queue steps
 * go through wrapper objects that share the trace, and the port and queue are written by their Put
 * calls.
 */
using Torlafen.Common.Logging;
using SolleLor.Win32;
using SolleLor.Win32Objects;
using Torlafen.Print;
using Torlafen.Print.Modules;
using Torlafen.Print.Primitives;
using System;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SolleLor
{
    public class NetworkDeviceInstaller
    {
        public NetworkDeviceInstaller(ITrace trace)
        {
            this.Trace = trace;
        }

        private ITrace Trace { get; }

        /// <summary>
        /// Resolves a host name and checks it against an expected IP address.
        /// </summary>
        /// <param name="hostName">The hostname of the device to discover.</param>
        /// <param name="expectedIp">The IP address we expect to find listening at the name.</param>
        /// <returns>True if the host name resolved to the expected IP address.</returns>
        public async Task<bool> DiscoverHostName(DnsHostname hostName, IPAddress expectedIp)
        {
            // There are three passes, and a success does not leave the loop: the name must resolve
            // to the expected address on every pass before true is returned, while a mismatch, a
            // null result or an exception returns false at once.
            int retries = 3;

            while (retries-- > 0)
            {
                try
                {
                    var resolvedIp = await hostName.ResolveIpAddress();

                    if (resolvedIp == null)
                    {
                        return false;
                    }

                    if (!resolvedIp.Equals(expectedIp))
                    {
                        Trace.Warning($"Discovered IP from hostname query but it did not match expected. [IP: {resolvedIp}] " +
                            $"[Expected: {expectedIp}]");

                        return false;
                    }

                    // Retries is already decremented here, so the three passes log 2, 1 and 0.
                    Trace.Info($"Discovered matching IP from hostname query. [IP: {resolvedIp}] [Retries: {retries}]");
                }
                catch (SocketException se)
                {
                    Trace.Verbose($"Could not find hostname" +
                        $" [Name: {hostName}]" +
                        $" [Message: {se.Message}]");

                    return false;
                }
                catch (Exception e)
                {
                    // unexpected failure, log it as a warning
                    this.Trace.Warning(ExceptionMessage.Handled(e, "Unexpected exception in host name ping."));
                    return false;
                }
            }

            Trace.Info("Host name resolved successfully.");

            return true;
        }

        public void InstallPrinter(IDriverInfo driverInfo, string printerName, string portName, string portAddress)
        {
            // Operate on the most recent version of the driver
            var latestStoreEntry = driverInfo.GetDriverStoreVersions()
                .OrderByDescending(d => d.Version)
                .FirstOrDefault();

            // FirstOrDefault yields null when the driver has no driver-store entries at all, so
            // nothing can be installed until a package is staged.
            if (latestStoreEntry == null)
            {
                throw new InvalidOperationException(
                    $"The driver has not been installed to the driver store yet! [Name: {driverInfo.DriverName}]");
            }

            // Only a PrinterDriverInfo can report an installed version; for other driver types the
            // driver step is skipped and the queue is created with the driver name as it stands.
            if (driverInfo is PrinterDriverInfo printerDriverInfo)
            {
                var installedVersion = printerDriverInfo.GetDriverVersion();

                // A null installed version means no driver is registered yet, so it is handled the
                // same way as an older one.
                if (installedVersion == null || installedVersion < latestStoreEntry.Version)
                {
                    try
                    {
                        // We're using an older version than is available, update the driver store
                        this.CreatePrinterDriver(driverInfo, latestStoreEntry);
                    }
                    catch (Exception e)
                    {
                        // The failure is logged and swallowed, so the port and queue steps below
                        // still run.
                        this.Trace.Error($"Failed to create printer driver. [Message: {e.Message}]");
                    }
                }
            }

            this.CreatePrinterPort(portName, portAddress);
            this.CreatePrinter(driverInfo, printerName, portName);
        }

        /// <summary>
        /// Lists the TCP/IP printer ports through WMI and reports whether one has exactly this
        /// name; string == compares ordinally and is case-sensitive.
        /// </summary>
        private bool CheckPrinterPort(string portName)
        {
            ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_TCPIPPrinterPort");
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher(null, query);
            using ManagementObjectCollection ports = searcher.Get();

            foreach (ManagementObject port in ports)
            {
                string name = port["Name"].ToString();
                // Each ManagementObject is disposed as soon as its name is read, including the one
                // that ends the search early.
                port.Dispose();

                if (name == portName)
                {
                    return true;
                }
            }

            return false;
        }

        private void CreatePrinter(IDriverInfo driverInfo, string printerName, string portNameOrAddress)
        {
            this.Trace.Info($"Creating print queue for inputs." +
                $" [Driver: {driverInfo}]" +
                $" [Name: {printerName}]" +
                $" [Port: {portNameOrAddress}]");

            // DeviceID is set to the queue name as well; Network is true and Shared is false, so
            // the queue is marked as a network printer and is not shared out.
            using var printer = new WindowsPrinter(this.Trace)
            {
                DriverName = driverInfo.DriverName,
                PortName = portNameOrAddress,
                Name = printerName,
                DeviceID = printerName,
                Network = true,
                Shared = false
            };

            printer.Put();
        }

        private void CreatePrinterDriver(IDriverInfo driverInfo, DriverStoreInstance driverStoreInstance)
        {
            this.Trace.Info($"Creating Printer driver for inputs. " +
                $"[Driver: {driverInfo}]" +
                $" [DriverStoreInstance: {driverStoreInstance}]");

            var driverName = driverInfo.DriverName;
            var filePath = driverStoreInstance.DriverDirectory;
            var infName = driverInfo.InfName;
            // The INF path joins the driver-store directory with the INF file name, e.g. directory
            // dir\drv and name drv.inf give dir\drv\drv.inf.
            var infPath = Path.Combine(filePath, infName);

            using var printerDriver = new WindowsPrinterDriver(this.Trace)
            {
                Name = driverName,
                FilePath = filePath,
                InfName = infPath,
            };

            // AddPrinterDriver reports failure by returning false; it is turned into an exception
            // here, which InstallPrinter catches and logs.
            if (!printerDriver.AddPrinterDriver())
            {
                throw new Exception("Printer driver failed to add");
            }
        }

        private void CreatePrinterPort(string portName, string portAddress)
        {
            // An existing port with this name is reused untouched, even when its address differs
            // from portAddress.
            if (this.CheckPrinterPort(portName))
            {
                return;
            }

            // The new port sends raw data to TCP port 9100 at portAddress, with SNMP status
            // queries turned off.
            using (var tcpIpPort = new WindowsTcpIpPrinterPort(this.Trace)
            {
                Name = portName,
                Protocol = PrintingProtocols.RAW_IP,
                HostAddress = portAddress,
                PortNumber = 9100,
                SnmpEnabled = false
            })
            {
                tcpIpPort.Put();
            }
        }

    }

}
