/*
 * Static helpers for configuring a network printer: a retry loop, a ping check that an IP address
 * is unused, and a description update that is read back from the printer to confirm it.
 */
using Torlafen.Common.Logging;
using Torlafen.Print;
using Torlafen.Print.PrinterDefinitions;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public static class NetworkPrinterSettings
    {
        /// <summary>
        /// Pings up to 3 times with a 2000 ms timeout each and stops at the first success. An
        /// exception counts as no reply, so a silent address takes up to about 6 seconds.
        /// </summary>
        private static async Task<bool> TryPingAddress(IPAddress ip)
        {
            return await RunWithRetries(async () =>
            {
                try
                {
                    using var pinger = new Ping();
                    var reply = await pinger.SendPingAsync(ip, timeout: 2000);
                    return reply.Status == IPStatus.Success;
                }
                catch
                {
                    return false;
                }
            }, 3);
        }
        /// <summary>
        /// Calls func at most retries times, stopping at the first true. With retries 3 and results
        /// false, false, true, it returns true after the third call. With retries 0 or less, func
        /// is never called and the result is false.
        /// </summary>
        public static async Task<bool> RunWithRetries(Func<Task<bool>> func, int retries)
        {
            while (retries-- > 0)
            {
                if (await func())
                {
                    return true;
                }
            }
            return false;
        }
        public static async Task<bool> SetDescriptionAsync(ITorlafenPrinter printer, string newText, string oldText, ITrace trace)
        {
            try
            {
                // Identical text needs no device call and counts as success.
                if (newText == oldText)
                {
                    return true;
                }

                trace.Info($"Setting description text on printer. [Old: {oldText}] [New: {newText}]");
                bool didSet = await printer.DeviceInfo.SetDescriptionAsync(new PrinterDescription(newText), persistent: false);

                if (!didSet)
                {
                    trace.Warning($"Failed to set description on printer. [ToSet: {newText}]");
                    return false;
                }

                // Waits a fixed 5 seconds before reading back. The comparison below is ordinal and
                // case-sensitive.
                await Task.Delay(5000);

                PrinterDescription current = await printer.DeviceInfo.GetDescriptionAsync(persistent:false);
                if (!string.Equals(current.Text, newText))
                {
                    trace.Warning($"Description did not match. [ToSet: {newText}] [CurrentSet: {current}]");
                    return false;
                }

                trace.Info($"Successfully set description on printer. [Description: {current.Text}]");
                return true;
            }
            catch (Exception e)
            {
                trace.Warning(ExceptionMessage.Handled(e, "Unexpected exception when setting description of printer."));
                return false;
            }
        }
        public static async Task<bool> CheckIsDestinationIpAvailableAsync(IPAddress destinationIp, IPAddress currentIp, ITrace trace)
        {
            // An unchanged address counts as available without a ping. For a new address, any ping
            // reply marks it taken, and an address that never answers ping is treated as free.
            if (!destinationIp.Equals(currentIp))
            {
                trace.Info($"Destination IP to set is different from current IP. Verifying address is free for setting. [OldIP: {currentIp}] [NewIP: {destinationIp}]");
                if (await TryPingAddress(destinationIp))
                {
                    trace.Warning($"There is already a device at this IP address. Destination IP should not be set. [OldIP: {currentIp}] [NewIP: {destinationIp}]");
                    return false;
                }
                else
                {
                    trace.Info($"IP address did not respond. Destination IP safe to use. [OldIP: {currentIp}] [NewIP: {destinationIp}]");
                    return true;
                }
            }
            // Isn't changing
            else
            {
                trace.Verbose($"Destination IP and current IP are the same. [OldIP: {currentIp}] [NewIP: {destinationIp}]");
                return true;
            }
        }
    }
}
