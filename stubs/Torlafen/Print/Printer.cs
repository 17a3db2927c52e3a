// Stand-in for the maker's printer SDK (Torlafen.Print): what the program asks of a printer.
using System;
using System.Threading.Tasks;
using Torlafen.Print.Connection;
using Torlafen.Print.Modules;

namespace Torlafen.Print
{
    /// <summary>System states a printer reports.</summary>
    public enum SystemStatus
    {
        IDLE,
        Ready,
        Offline,
        Disabled
    }

    public interface IDevice
    {
        DeviceInterface DeviceInterface { get; }
        bool IsOnline { get; }
        /// <summary>Raised by UpdateStatusAsync when the online state or the system state changed.</summary>
        event EventHandler StatusChanged;
        Task UpdateStatusAsync();
    }

    public interface ITorlafenPrinter : IDevice
    {
        string CodeName { get; }
        string DeviceName { get; }
        SystemStatus CurrentState { get; }
        PrinterConnection Connection { get; }
        IDriverInfo Driver { get; }
        DeviceInfoModule DeviceInfo { get; }
        DeviceErrorsModule DeviceErrors { get; }
        /// <summary>Null while no Windows print queue belongs to the printer.</summary>
        PrintQueueInstance PrintQueue { get; }
        event EventHandler<bool> OnlineStatusChanged;
        event EventHandler<PrintQueueInstance> PrintQueueUpdated;
        void UpdatePrintQueue(PrintQueueInstance printQueue);
        /// <summary>Refreshes the status until it is the one asked for (true) or the time is up (false).</summary>
        Task<bool> WaitForStatusAsync(SystemStatus status, int timeoutMilliseconds, int pollIntervalMilliseconds = 500);
        /// <summary>True when both printers are the same physical device (same serial number).</summary>
        Task<bool> PhysicalPrinterEquals(ITorlafenPrinter other);
    }

    /// <summary>Printers of the Eddie family.</summary>
    public interface IEddiePrinter : ITorlafenPrinter
    {
    }

    /// <summary>A printer did not answer or refused a request.</summary>
    public class PrinterException : Exception
    {
        public PrinterException(string message) : base(message)
        {
        }
    }

    /// <summary>An error a printer reports.</summary>
    public class PrinterError
    {
        internal PrinterError(byte code)
        {
            Code = code;
        }

        public byte Code { get; }

        public override string ToString() => $"0x{Code:X2}";
    }
}
