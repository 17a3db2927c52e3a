/*
 * Finds an online printer and reads a serial number from it, either once or by polling.
 * GetFirstPrinter refreshes the collection and keeps printers that are not offline and that either
 * accept commands or use a TCP connection. Both GetSerialNumberAsync and PollForSerialNumberAsync
 * start from it and return a value only if it passes IsValidSerial. On a PrinterException, the
 * one-shot read logs the error and returns null, while polling logs it and tries again on the next
 * pass.
 */
using Torlafen.Common.Logging;
using Torlafen.Print;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SolleLor.Application.WPF.Views.RegistrationPages
{
    public static class SerialNumberHelper
    {
        public static async Task<ITorlafenPrinter> GetFirstPrinter(IPrinterCollection collection, ITrace trace)
        {
            trace.Info("Getting online printers for serial number");
            // The whole collection is refreshed before filtering. A printer passes if its state is
            // not Offline and either its device interface can send commands or its connection is a
            // TcpPrinterAPI.
            var printers = (await collection.RefreshAllPrintersAsync())
                .Where(p => p.CurrentState != SystemStatus.Offline && (p.DeviceInterface.CanSendCommands || p.Connection is TcpPrinterAPI))
                .ToList();
            if (!printers.Any())
            {
                trace.Info("No printers found to get serial number from.");
                return null;
            }
            // When several printers match, the first in collection order is used; nothing ranks
            // them.
            return printers.First();
        }

        public static async Task<string> GetSerialNumberAsync(IPrinterCollection collection, ITrace trace, CancellationToken token)
        {
            trace.Verbose("Attempting to get serial number for first printer.");
            var printer = await GetFirstPrinter(collection, trace);
            if (printer == null)
            {
                trace.Warning("Did not find any printers to refresh serial number.");
                return null;
            }
            trace.Info($"Found printer to refresh serial number. [Printer: {printer}]");
            try
            {
                trace.Verbose($"Refreshing serial number from printer. [Printer: {printer}]");
                var value = await printer.DeviceInfo.GetDeviceSerialNumber(true);
                // A value that is present but malformed becomes null, so this method returns
                // either a valid serial or null.
                if (IsValidSerial(value))
                {
                    trace.Info($"Received valid serial number. [Printer: {printer}] [SerialNumber: {value}]");
                    return value;
                }
                trace.Info($"Received invalid serial number. [Printer: {printer}] [SerialNumber: {value}]");
                return null;
            }
            catch (PrinterException)
            {
                // The log line records the printer's current state, its aggregated PrinterError
                // list and its raw error bytes. The exception is not rethrown, and the method
                // returns null.
                trace.Error(
                    $"Could not get device serial number." +
                    $" [Printer: {printer}]" +
                    $" [Status: {printer.CurrentState}]" +
                    $" [ErrorList: {TorlafenRegisterVM.CommaSeparatedEnumeration(printer.DeviceErrors.GetAggregateErrors<PrinterError>())}]" +
                    $" [ErrorBytes: {TorlafenRegisterVM.CommaSeparatedEnumeration(printer.DeviceErrors.ErrorBytes)}]");
                return null;
            }
        }

        /// <summary>
        /// The value must be exactly ten characters, all of them char.IsDigit. For example,
        /// "0123456789" passes, while "012345678" (nine characters), "01234-6789" and null all
        /// fail.
        /// </summary>
        public static bool IsValidSerial(string value) => value != null && value.Length == 10 && value.All(char.IsDigit);

        /// <summary>
        /// Loops until the token is cancelled or a printer answers. A valid serial is returned. An
        /// invalid one returns null at once and ends polling. When no printer is found or a
        /// PrinterException is thrown, the loop goes round again.
        /// </summary>
        public static async Task<string> PollForSerialNumberAsync(IPrinterCollection collection, ITrace trace, CancellationToken token)
        {
            trace.Info("Polling for Serial number");
            while (!token.IsCancellationRequested)
            {
                // The one-second wait comes before each attempt, so the first read happens after
                // about a second. If the token is cancelled during the wait, Task.Delay throws
                // TaskCanceledException out of this method.
                await Task.Delay(TimeSpan.FromSeconds(1), token);
                // go find printer in collection that we are currently registering
                var printer = await GetFirstPrinter(collection, trace);
                if (printer != null)
                {
                    trace.Info($"Found printer to get serial number from. [Printer: {printer}]");
                    try
                    {
                        string value = await printer.DeviceInfo.GetDeviceSerialNumber(true);
                        if (IsValidSerial(value))
                        {
                            trace.Info($"Valid serial number found. [Printer: {printer}] [SerialNumber: {value}]");
                            return value;
                        }
                        else
                        {
                            trace.Info($"Invalid serial number found. [Printer: {printer}] [SerialNumber: {value}]");
                            return null;
                        }
                    }
                    catch (PrinterException)
                    {
                        // The exception is logged at Info level and swallowed, so the loop moves
                        // on to the next delay and retry.
                        trace.Info($"Exception encountered getting serial number. [Printer: {printer}]");
                    }
                }
            }
            // This is reached when cancellation is seen at the loop check rather than inside
            // Task.Delay, so both cancellation paths end in TaskCanceledException instead of null.
            throw new TaskCanceledException();
        }
    }
}
