// Stand-in for the maker's printer SDK (Torlafen.Print.Registration): a model's registration, built from the stand-in data.
using System;
using System.Threading.Tasks;
using Torlafen.Common.Logging;
using Torlafen.Print.Connection;
using Torlafen.Print.Modules;
using Torlafen.Print.Printers;

namespace Torlafen.Print.Registration
{
    public class PrinterRegistration : IRegistration<ITorlafenPrinter>
    {
        private readonly int? _vid;
        private readonly int? _pid;

        private PrinterRegistration(string codeName, int? vid, int? pid, IDriverInfo driverInfo)
        {
            CodeName = codeName;
            _vid = vid;
            _pid = pid;
            DriverInfo = driverInfo;
        }

        public string CodeName { get; }
        public IDriverInfo DriverInfo { get; }

        /// <summary>
        /// The registration of a model by its code name. A code name the stand-in data does not list gets a
        /// registration that matches no device and has no driver.
        /// </summary>
        public static IRegistration<ITorlafenPrinter> FromCodeName(string codeName)
        {
            var data = StandInDevices.RegistrationFor(codeName);
            return data == null
                ? new PrinterRegistration(codeName, null, null, new PrinterDriverInfo(null, null))
                : new PrinterRegistration(codeName, data.Vid, data.Pid, new PrinterDriverInfo(data.Driver, data.Inf));
        }

        public bool IsTypeRegistered(Type type) => type.IsAssignableFrom(typeof(StandInNetworkPrinter));

        public Task<ITorlafenPrinter> ConstructPrinterAsync(TcpPrinterAPI connection, PrintQueueInstance printQueue, ITrace trace) =>
            Task.FromResult<ITorlafenPrinter>(new StandInNetworkPrinter(this, connection, printQueue, trace));

        internal bool Matches(int vid, int pid) => _vid == vid && _pid == pid;

        internal ITorlafenPrinter ConstructUsbPrinter(StandInDevice device, PrintQueueCollection queues, ITrace trace)
        {
            var connection = new UsbPrinterApi(device);
            var queue = queues.FindByName(device.PrintQueue);
            return device.Network
                ? new StandInNetworkPrinter(this, connection, queue, trace)
                : new StandInPrinter(this, connection, queue, trace);
        }
    }
}
