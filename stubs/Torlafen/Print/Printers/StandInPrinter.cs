// Stand-in for the maker's printer SDK (Torlafen.Print.Printers): a printer reached through one connection.
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Torlafen.Common.Logging;
using Torlafen.Print.Connection;
using Torlafen.Print.Modules;
using Torlafen.Print.PrinterDefinitions;
using Torlafen.Print.Registration;

namespace Torlafen.Print.Printers
{
    /// <summary>
    /// A printer as seen through its connection: every call goes to whichever device answers there now, so a
    /// device that moved to another address is offline to a TCP printer of its old address.
    /// </summary>
    public class StandInPrinter : ITorlafenPrinter
    {
        private readonly PrinterRegistration _registration;
        private readonly ITrace _trace;

        internal StandInPrinter(PrinterRegistration registration, PrinterConnection connection, PrintQueueInstance printQueue, ITrace trace)
        {
            _registration = registration;
            _trace = trace;
            Connection = connection;
            PrintQueue = printQueue;
            DeviceInterface = new DeviceInterface(this);
            DeviceInfo = new DeviceInfoModule(this);
            DeviceErrors = new DeviceErrorsModule(this);
            var device = Reach();
            DeviceName = device?.HostName ?? registration.CodeName;
            IsOnline = device != null;
            CurrentState = device?.Status ?? SystemStatus.Offline;
        }

        public event EventHandler StatusChanged;
        public event EventHandler<bool> OnlineStatusChanged;
        public event EventHandler<PrintQueueInstance> PrintQueueUpdated;

        public string CodeName => _registration.CodeName;
        public string DeviceName { get; }
        public SystemStatus CurrentState { get; private set; }
        public bool IsOnline { get; private set; }
        public PrinterConnection Connection { get; }
        public IDriverInfo Driver => _registration.DriverInfo;
        public DeviceInterface DeviceInterface { get; }
        public DeviceInfoModule DeviceInfo { get; }
        public DeviceErrorsModule DeviceErrors { get; }
        public PrintQueueInstance PrintQueue { get; private set; }

        public void UpdatePrintQueue(PrintQueueInstance printQueue)
        {
            PrintQueue = printQueue;
            PrintQueueUpdated?.Invoke(this, printQueue);
        }

        public Task UpdateStatusAsync()
        {
            var device = Reach();
            var online = device != null;
            var state = device?.Status ?? SystemStatus.Offline;
            var onlineChanged = online != IsOnline;
            var changed = onlineChanged || state != CurrentState;
            IsOnline = online;
            CurrentState = state;

            if (onlineChanged)
            {
                _trace?.Verbose($"Printer online status changed. [Printer: {this}] [Online: {online}]");
                OnlineStatusChanged?.Invoke(this, online);
            }

            if (changed)
            {
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }

            return Task.CompletedTask;
        }

        public async Task<bool> WaitForStatusAsync(SystemStatus status, int timeoutMilliseconds, int pollIntervalMilliseconds = 500)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                await UpdateStatusAsync();
                if (CurrentState == status)
                {
                    return true;
                }

                if (watch.ElapsedMilliseconds >= timeoutMilliseconds)
                {
                    return false;
                }

                await Task.Delay(pollIntervalMilliseconds);
            }
        }

        /// <summary>
        /// Compares the serial numbers as last read, so a printer that has moved away still compares with
        /// itself at its new address.
        /// </summary>
        public async Task<bool> PhysicalPrinterEquals(ITorlafenPrinter other)
        {
            try
            {
                var serialNumber = await DeviceInfo.GetDeviceSerialNumber(false);
                return serialNumber != null && serialNumber == await other.DeviceInfo.GetDeviceSerialNumber(false);
            }
            catch (PrinterException)
            {
                return false;
            }
        }

        public override string ToString() => $"{CodeName} [{Connection}]";

        internal StandInDevice Reach() => Connection.Reach();

        /// <exception cref="PrinterException">No device answers through the connection.</exception>
        internal StandInDevice Require() => Reach() ?? throw new PrinterException($"The printer did not answer. [Connection: {Connection}]");
    }

    /// <summary>A printer with a network interface, whichever connection it is reached through.</summary>
    public class StandInNetworkPrinter : StandInPrinter, IHaveNetworkConnection
    {
        internal StandInNetworkPrinter(PrinterRegistration registration, PrinterConnection connection, PrintQueueInstance printQueue, ITrace trace)
            : base(registration, connection, printQueue, trace)
        {
            NetworkSettings = new NetworkSettingsModule(this);
        }

        public NetworkSettingsModule NetworkSettings { get; }
    }
}
