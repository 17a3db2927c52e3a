/*
 * Moves a network printer to a static IP address and records the outcome: a success flag, the
 * original printer and, when the printer was reached at the new address, the printer object built
 * there. Configure reads the current configuration, checks that the target address is free, writes
 * a configuration derived from the old one, then waits and probes the new address until a network
 * printer answers. It then checks that the device is physically the same and that its read-back
 * configuration equals the one requested. Each stage reports a SetStaticIpStates value to the
 * optional progress, and every failure, cancellation or exception is turned into a result with
 * Success false instead of propagating.
 */
using Torlafen.Common.Logging;
using SolleLor.Application.ViewModel;
using Torlafen.Print;
using Torlafen.Print.Modules;
using Torlafen.Print.PrinterDefinitions;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public class ConfigureForStaticIpAction
    {
        /// <summary>
        /// Instances come only from Configure, which sets Success true only together with a
        /// non-null ResultPrinter.
        /// </summary>
        private ConfigureForStaticIpAction(bool success, IHaveNetworkConnection source, IHaveNetworkConnection result)
        {
            Success = success;
            SourcePrinter = source;
            ResultPrinter = result;
        }

        public bool Success { get; }
        public IHaveNetworkConnection SourcePrinter { get; }
        /// <summary>
        /// Null when the run stopped before anything answered at the new address; it is also filled
        /// on the wrong-printer and configuration-mismatch failures, so the caller can inspect what
        /// answered.
        /// </summary>
        public IHaveNetworkConnection ResultPrinter { get; }

        public static async Task<ConfigureForStaticIpAction> Configure(IHaveNetworkConnection printer, ConstructorRegistry registry, ISystemInformation systemInfo, IPAddress staticIp,
            IPAddress subnetMask, IPAddress gatewayIp, ITrace trace, IProgress<SetStaticIpStates> progress, CancellationToken cancel)
        {
            try
            {
                NetworkConfiguration oldConfig = await printer.NetworkSettings.GetNetworkConfiguration(false);
                trace.Info($"Setting printer to static IP mode. [Printer: {printer}] [NetworkConfig: {oldConfig}]");

                //Check if IP is in use
                progress?.Report(SetStaticIpStates.CheckingDestinationIp);
                // The printer's current address is passed along with the target; if the target is
                // reported unavailable nothing is written to the printer.
                if (!await NetworkPrinterSettings.CheckIsDestinationIpAvailableAsync(staticIp, oldConfig.IpAddress, trace))
                {
                    progress?.Report(SetStaticIpStates.IpNotAvailable);
                    return new ConfigureForStaticIpAction(false, printer, null);
                }

                //Set printer to Static IP
                progress?.Report(SetStaticIpStates.SettingStaticIp);
                // The static configuration is derived from the configuration just read and kept,
                // because the read-back check further down compares against this same object.
                NetworkConfiguration staticConfig = oldConfig.GetStaticConfig(staticIp, subnetMask, gatewayIp);
                if (!await printer.NetworkSettings.SetNetworkConfiguration(staticConfig, false))
                {
                    trace.Info("Failed to set network config to static IP");
                    progress?.Report(SetStaticIpStates.FailedToSetConfig);
                    return new ConfigureForStaticIpAction(false, printer, null);
                }

                //Wait for printer to be discoverable at new IP address
                progress?.Report(SetStaticIpStates.DiscoveringPrinterAtNewIp);
                trace.Info($"Network configuration was set. Verifying new IP. [OldIP: {oldConfig.IpAddress}] [NewIP: {staticIp}]");
                // The first probe comes only after this 5000 ms delay, then every 500 ms. If
                // cancel fires during a delay, Task.Delay throws TaskCanceledException, which the
                // first catch turns into a Cancelled report.
                await Task.Delay(5000, cancel);
                IHaveNetworkConnection newPrinter = null;
                // There is no attempt limit: the loop ends only when a printer built at staticIp
                // implements IHaveNetworkConnection, when cancellation is seen or when an
                // exception is thrown.
                while (newPrinter == null)
                {
                    await Task.Delay(500, cancel);
                    // Covers cancellation signalled after a delay has already completed; this path
                    // returns without reporting Cancelled.
                    if (cancel.IsCancellationRequested)
                    {
                        return new ConfigureForStaticIpAction(false, printer, null);
                    }

                    var foundPrinter = await NetworkUtils.ConstructIpPrinter(staticIp, registry, systemInfo.GetPrintQueueCollection(), false, trace);
                    // A null result or a printer without a network connection gives null here, so
                    // the loop probes again.
                    newPrinter = foundPrinter as IHaveNetworkConnection;
                }
                trace.Info($"Printer was found at static IP. Verifying device is the same. [NewIP: {staticIp}] [OldIP: {oldConfig.IpAddress}]");

                // Another device could answer at staticIp, so the new printer is accepted only if
                // PhysicalPrinterEquals matches the original.
                if (!await printer.PhysicalPrinterEquals(newPrinter))
                {
                    trace.Warning($"Printer found at new IP was not the same as the old printer. [NewIP: {staticIp}] [OldIP: {oldConfig.IpAddress}]");
                    progress?.Report(SetStaticIpStates.WrongPrinter);
                    return new ConfigureForStaticIpAction(false, printer, newPrinter);
                }

                //Validate the network configuration was set to static.
                var newConfig = await newPrinter.NetworkSettings.GetNetworkConfiguration(false);
                // The configuration is read from the printer found at the new address, not the old
                // object, and must equal staticConfig exactly for success.
                if (!newConfig.Equals(staticConfig))
                {
                    trace.Info($"Failed to set network config to Static IP. [NewConfig: {newConfig}] [StaticConfig: {staticConfig}] [OldConfig: {oldConfig}]");
                    progress?.Report(SetStaticIpStates.FailedToSetConfig);
                    return new ConfigureForStaticIpAction(false, printer, newPrinter);
                }

                trace.Info("Successfully set network config to static IP");
                progress?.Report(SetStaticIpStates.Success);
                return new ConfigureForStaticIpAction(true, printer, newPrinter);
            }
            catch (TaskCanceledException)
            {
                trace.Info("Set to Static IP was cancelled.");
                progress?.Report(SetStaticIpStates.Cancelled);
                return new ConfigureForStaticIpAction(false, printer, null);
            }
            catch (Exception ex)
            {
                trace.Warning(ExceptionMessage.Handled(ex, "Unexpected exception when setting network config of to static ip"));
                progress?.Report(SetStaticIpStates.UnexpectedException);
                return new ConfigureForStaticIpAction(false, printer, null);
            }
        }
    }
}
