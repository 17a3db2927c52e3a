/*
 * Network helpers for finding and building network printers. ConstructIpPrinter and
 * ConstructTcpPrinter read a printer's info page over TCP, map its VID and PID to a registration
 * and pair the result with a matching print queue. DiscoverOnlinePrinters runs that probe for each
 * address in a range with a concurrency limit, reporting progress as it goes. The remaining
 * methods derive subnet data from the local interfaces: the chosen local IPv4 address and mask,
 * the default IPv4 gateway, and network and broadcast addresses from mask arithmetic.
 */
using Torlafen.Common.Logging;
using Torlafen.Print;
using Torlafen.Print.Connection;
using Torlafen.Print.Connections.TcpPrinter;
using Torlafen.Print.Registration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public static class NetworkUtils
    {
        public static async Task<ITorlafenPrinter> ConstructIpPrinter(IPAddress ip, ConstructorRegistry registrations, PrintQueueCollection printQueues, bool timeout, ITrace trace)
        {
            // Each probe retries twice with a one-second ping timeout.
            var connInfo = new SimpleIpConnectionInfo(ip, trace) { Retries = 2, PingTimeout = TimeSpan.FromSeconds(1) };
            return await ConstructTcpPrinter(new TcpPrinterAPI(connInfo, trace), registrations, printQueues, timeout, trace);
        }
        public static async Task<ITorlafenPrinter> ConstructTcpPrinter(TcpPrinterAPI connection, ConstructorRegistry registrations, PrintQueueCollection printQueues, bool timeout, ITrace trace)
        {
            // When timeout is true, the info page read is cancelled after 3 seconds; otherwise the
            // token never cancels. A null source in a using declaration is allowed and is simply
            // not disposed.
            using var timeoutSource = timeout ? new CancellationTokenSource(TimeSpan.FromSeconds(3)) : null;
            var token = timeoutSource?.Token ?? new CancellationToken();
            var info = await connection.TryGetInfoPageAsync(token);
            // Null is returned both when no info page is read and when its VID and PID match no
            // registration, so callers treat null as not a known printer.
            if (info is null)
            {
                return null;
            }

            IRegistration<ITorlafenPrinter> registration = registrations.GetRegistrationByVidPid(info.Vid, info.Pid);
            if (registration is null)
            {
                return null;
            }

            // The print queue is matched by the host name from the info page or by the
            // connection's IP address.
            PrintQueueInstance printQueue = printQueues.MatchDeviceNameOrIp(info.HostName, connection.ConnectionInfo.IpAddress);
            return await registration.ConstructPrinterAsync(connection, printQueue, trace);
        }
        public static async Task DiscoverOnlinePrinters(
            Action<ITorlafenPrinter> onlineConnections,
            IProgress<Tuple<int, int>> ipsScanned,
            IpAddressCollection range,
            ConstructorRegistry registrations,
            ISystemInformation systemInfo,
            CancellationToken token,
            ITrace trace)
        {
            if (onlineConnections is null)
            {
                throw new ArgumentNullException(nameof(onlineConnections));
            }

            if (range is null)
            {
                throw new ArgumentNullException(nameof(range));
            }

            if (trace is null)
            {
                throw new ArgumentNullException(nameof(trace));
            }

            var printQueues = systemInfo.GetPrintQueueCollection();
            ThreadPool.GetAvailableThreads(out var workerThreads, out var completionPortThreads);
            // Half of the smaller pool count; for example, 32767 worker and 1000 completion port
            // threads give 500 concurrent probes.
            int maxConcurrent = Math.Min(workerThreads, completionPortThreads) / 2;

            int currentRunning = 0;
            trace.Info($"Starting network discovery. [Max Concurrent: {maxConcurrent}] [WorkerAvailable: {workerThreads}] [CompletionPort: {completionPortThreads}]");
            int ipScannedCount = 0;
            int printerFoundCount = 0;
            var tasks = new List<Task>();
            foreach (var segment in range.Segments)
            {
                while (segment.HasNext())
                {
                    // Cancellation is checked only before each new address. When it throws, probes
                    // already started are not awaited here, and the token is not passed to them.
                    if (token.IsCancellationRequested)
                    {
                        throw new OperationCanceledException(token);
                    }

                    var address = segment.GetNext();
                    // The counter is raised before waiting. With maxConcurrent 500, the 501st
                    // address polls every 100 ms until a running probe decrements the counter.
                    Interlocked.Increment(ref currentRunning);
                    while (maxConcurrent < currentRunning)
                    {
                        await Task.Delay(100);
                    }

                    tasks.Add(Task.Run(async () =>
                    {
                        // Counted when the probe starts. Any exception is swallowed, and the
                        // finally block reports the scanned and found counts for each address,
                        // printer or not, before freeing its slot.
                        Interlocked.Increment(ref ipScannedCount);
                        try
                        {
                            var printer = await ConstructIpPrinter(address, registrations, printQueues, true, trace);
                            if (printer is null)
                            {
                                return;
                            }

                            trace.Info($"Constructed printer from IP successfully. [IP: {address}] [Printer: {printer}]");
                            onlineConnections(printer);
                            Interlocked.Increment(ref printerFoundCount);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            ipsScanned.Report(Tuple.Create(ipScannedCount, printerFoundCount));
                            Interlocked.Decrement(ref currentRunning);
                            trace.Verbose($"{currentRunning}");
                        }
                    }));
                }
            }

            await Task.WhenAll(tasks);
        }
        public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new ArgumentException($"Lengths of IP address {ipAdressBytes.Length} and subnet mask {subnetMaskBytes.Length} do not match.");

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] | (subnetMaskBytes[i] ^ 255));
            }
            return new IPAddress(broadcastAddress);
        }
        /// <summary>
        /// Returns the first IPv4 gateway of any interface that is up and not loopback, in the
        /// order the interfaces are listed, or null when there is none.
        /// </summary>
        public static IPAddress GetDefaultGateway()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties()?.GatewayAddresses)
                .Select(g => g?.Address)
                .Where(a => a != null)
                .Where(a => a.GetAddressBytes().Length == 4)
                .FirstOrDefault();
        }
        public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new ArgumentException( $"Lengths of IP address {ipAdressBytes.Length} and subnet mask {subnetMaskBytes.Length} do not match.");

            byte[] networkAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < networkAddress.Length; i++)
            {
                networkAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));
            }
            return new IPAddress(networkAddress);
        }
        public static IPAddress GetSubnetMask()
        {
            // Null when GetLocalIpAddress finds no suitable address.
            return GetLocalIpAddress()?.IPv4Mask;
        }
        /// <summary>
        /// The extension target is compared with otherAddress under a single mask. The result is true
        /// only when both network addresses match, and false when either address is null.
        /// </summary>
        public static bool IsInSameSubnet(this IPAddress address, IPAddress otherAddress, IPAddress subnetMask)
        {
            if (otherAddress == null || address == null)
            {
                return false;
            }

            var network1 = otherAddress.GetNetworkAddress(subnetMask);
            var network2 = address.GetNetworkAddress(subnetMask);

            return network1.Equals(network2);
        }
        /// <summary>
        /// Re-reads the info page with no timeout and replaces the printer's queue with the current
        /// match.
        /// </summary>
        public static async Task RefreshPrintQueueForPrinter(ITorlafenPrinter printer, ISystemInformation systemInfo)
        {
            var printQueues = systemInfo.GetPrintQueueCollection();
            var connection = printer.Connection as TcpPrinterAPI;
            var info = await connection.TryGetInfoPageAsync(new CancellationToken());
            // A printer with no info page, e.g. offline, is matched by its address alone.
            var printQueue = printQueues.MatchDeviceNameOrIp(info?.HostName, connection.ConnectionInfo.IpAddress);
            printer.UpdatePrintQueue(printQueue);
        }
        /// <summary>
        /// Covers the whole subnet of the address chosen by GetLocalIpAddress.
        /// </summary>
        internal static IpRange GetLocalRange()
        {
            var localIpAddress = GetLocalIpAddress();
            return IpRange.FromSubnet(localIpAddress.Address, localIpAddress.IPv4Mask);
        }
        /// <summary>
        /// Picks the local IPv4 address to use, skipping interfaces that are down or have no
        /// gateway, and skipping loopback and non-IPv4 addresses. The first DNS-eligible,
        /// DHCP-assigned address is returned at once. Failing that, the first DNS-eligible address
        /// with another prefix origin wins, and failing that, the first address that is not
        /// DNS-eligible.
        /// </summary>
        private static UnicastIPAddressInformation GetLocalIpAddress()
        {
            UnicastIPAddressInformation mostSuitableIp = null;

            foreach (var network in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (network.OperationalStatus == OperationalStatus.Up)
                {
                    var properties = network.GetIPProperties();

                    if (properties.GatewayAddresses.Count == 0)
                        continue;

                    foreach (var address in properties.UnicastAddresses)
                    {
                        var isValidIpv4 = address.Address.AddressFamily == AddressFamily.InterNetwork &&
                            !IPAddress.IsLoopback(address.Address);

                        if (!isValidIpv4)
                            continue;

                        if (!address.IsDnsEligible) // Indicates that this is a virtual or otherwise special use IP.
                        {
                            // We'll assign here if we haven't found any typical IP address in a subnet before.
                            if (mostSuitableIp is null)
                            {
                                mostSuitableIp = address;
                            }
                            continue;
                        }

                        if (address.PrefixOrigin != PrefixOrigin.Dhcp) // Indicates that this is a static IP address for this computer.
                        {
                            // We'll assign here if we haven't found any typical IP address in a subnet before.
                            // Or if an address assigned in a subnet has come up, then we want that for this computer too.
                            if (mostSuitableIp is null || !mostSuitableIp.IsDnsEligible)
                            {
                                mostSuitableIp = address;
                            }
                            continue;
                        }

                        // We must have a standard IP found in an auto-assigned subnet.
                        // This is the primary IP for this computer, so we can just assign it as the desired IP.
                        return address;
                    }
                }
            }

            // Null when no suitable IP was found. (No IPv4 found that is Up, receiving data, etc)
            return mostSuitableIp;
        }
    }
}
