/*
 * Updates printer or autoloader firmware through the printer's device interface and confirms the
 * new version by reading it back. A FirmwareVersionChecker supplies the printer, the firmware type
 * and the version reader. InstallAsync waits for the printer to be idle and skips the update when
 * the installed version already meets the target. Otherwise it sends the first file whose
 * extension matches the type, waits for the device to settle and reads the version again.
 * ValidateVersion is the single comparison used both before and after the send, and every path,
 * exceptions included, ends in a Done or Error report.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torlafen.Common.Logging;
using SolleLor;
using SolleLor.Implementations;
using Torlafen.Print;
using Torlafen.Print.Printers;

namespace Operations.Firmware
{
    public class FirmwareInstaller : IInstaller<InstallFirmwareProgress>
    {
        /// <summary>
        /// Printer and Type come from the checker, so the installer always targets the same device
        /// and firmware kind the checker reads.
        /// </summary>
        public FirmwareInstaller(FirmwareVersionChecker versionChecker, ITrace trace)
        {
            VersionChecker = versionChecker;
            Printer = versionChecker.Printer;
            Type = versionChecker.FirmwareTarget;

            Trace = trace;
        }

        public ITorlafenPrinter Printer { get; }
        public FirmwareUpdateTypes Type { get; }

        public FirmwareVersionChecker VersionChecker { get; }

        /// <summary>
        /// Get the printer that this driver is associated with.
        /// </summary>
        public string PrinterName => Printer.PrintQueue.Instance.QueueName;

        private ITrace Trace { get; }

        /// <summary>
        /// Checks the installed firmware version and if not up-to-date, updates
        /// the firmware.
        /// </summary>
        /// <param name="progress">reporter to print the install progress.</param>
        /// <returns>true on successful install.</returns>
        public async Task<bool> InstallAsync(string fileLocation, Version targetVersion, IProgress<InstallFirmwareProgress> progress)
        {
            return await InstallAsync(fileLocation, targetVersion, progress, CancellationToken.None);
        }

        /// <summary>
        /// Checks the installed firmware version and if not up-to-date, updates
        /// the firmware.
        /// </summary>
        /// <param name="progress">reporter to print the install progress.</param>
        /// <returns>true on successful install.</returns>
        public async Task<bool> InstallAsync(string fileLocation, Version targetVersion, IProgress<InstallFirmwareProgress> progress, CancellationToken token)
        {
            try
            {
                // progress may be null here; every report in this class uses the null-conditional
                // call.
                progress?.Report(new InstallFirmwareProgress(UpdateStates.Installing));

                // With printer targeted commands we need to be in a valid pserver state
                // before we can try to send them. Firmware updates are interface commands that don't
                // require a paper (USER) state but they do need a valid one.
                await Printer.WaitForStatusAsync(SystemStatus.IDLE, 30 * 1000);

                var installedVersion = VersionChecker.GetVersion();
                
                // ValidateVersion treats any installed version at or above the target as current,
                // e.g. installed 2.1 with target 2.0 returns true here and nothing is sent.
                if (ValidateVersion(targetVersion, installedVersion, $"{VersionChecker.FirmwareTarget}"))
                {
                    Trace.Info("Version was already up-to-date. Skipping");
                    progress?.Report(new InstallFirmwareProgress(UpdateStates.Done));
                    return true;
                }

                // HC11 and STM32 both use .fzp files and PGA uses .brn; the pattern feeds the
                // directory search below.
                var pattern = Type switch
                {
                    FirmwareUpdateTypes.HC11 => "*.fzp",
                    FirmwareUpdateTypes.PGA => "*.brn",
                    FirmwareUpdateTypes.STM32 => "*.fzp",
                    // We shouldn't get here with the way the software is designed. The type 
                    // is required to create a version checker. 
                    _ => throw new ArgumentOutOfRangeException()
                };

                // Only the top folder of fileLocation is searched, and if several files match, the
                // first one returned is sent.
                var filePath = Directory
                    .GetFiles(fileLocation, pattern)
                    .FirstOrDefault();
                if (string.IsNullOrEmpty(filePath))
                {
                    Trace.Error($"Cannot send firmware file. File not found. [FileLocation: {fileLocation}] [Pattern: {pattern}]");
                    progress?.Report(new InstallFirmwareProgress(UpdateStates.Error));
                    return false;
                }

                // A false result ends the run with an Error report before any waiting or
                // verification.
                if (!await Printer.DeviceInterface.SendFileAsync(filePath))
                {
                    Trace.Error($"Failed to send firmware file. [Path: {filePath}] [Name: {Printer.DeviceName}]" + $" [State: {Printer.CurrentState}]");
                    progress?.Report(new InstallFirmwareProgress(UpdateStates.Error));
                    return false;
                }

                // The token is observed only by this delay and the one before the final read;
                // cancelling there throws, and the catch below turns it into an Error report and
                // false.
                await Task.Delay(5000, token);

                progress?.Report(new InstallFirmwareProgress(UpdateStates.Verifying));

                // Printer-level firmware is verified by waiting for the printer to return to IDLE;
                // any other level gets a fixed wait followed by a status refresh.
                if (VersionChecker.Level == DeviceLevel.Printer)
                {
                    Trace.Info($"Verifying firmware install. Waiting for idle. [Target: {targetVersion}]" +
                               $" [Name: {Printer.DeviceName}]" +
                               $" [Type: {Type}]");
                    // A timeout here fails the install without reading the version.
                    if (!await Printer.WaitForStatusAsync(SystemStatus.IDLE, 60 * 1000))
                    {
                        Trace.Warning($"Printer did not go idle while verifying firmware. [Name: {Printer.DeviceName}]" +
                                      $" [State: {Printer.CurrentState}]" +
                                      $" [Type: {Type}]");
                        progress?.Report(new InstallFirmwareProgress(UpdateStates.Error));
                        return false;
                    }
                }
                else
                {
                    // This 25 second wait ignores the token, so cancellation takes effect only at
                    // the next delay.
                    TimeSpan delay = TimeSpan.FromSeconds(25);
                    Trace.Info($"Printer will not go offline while updating this firmware. Waiting {delay.TotalSeconds} seconds instead.");
                    await Task.Delay(delay);
                    await Printer.UpdateStatusAsync();
                }

                await Task.Delay(3000, token);

                // This is the same comparison as before the send, so a device reporting a version
                // above the target also counts as success.
                var currentVersion = VersionChecker.GetVersion();
                var success = ValidateVersion(targetVersion, currentVersion, $"{VersionChecker.FirmwareTarget}");

                if (!success)
                {
                    progress?.Report(new InstallFirmwareProgress(UpdateStates.Error));
                    return false;
                }

                progress?.Report(new InstallFirmwareProgress(UpdateStates.Done));
                return true;
            }
            catch (Exception e)
            {
                Trace.Error(ExceptionMessage.Handled(e, "Exception encountered while running firmware update installer."));
                progress?.Report(new InstallFirmwareProgress(UpdateStates.Error));
                return false;
            }
        }

        /// <summary>
        /// Returns true when actual is equal to or greater than expected and logs either case under
        /// logString. Version ordering counts undefined parts as lower, so 1.2 is below 1.2.0 and
        /// would fail a 1.2.0 target.
        /// </summary>
        private bool ValidateVersion(Version expected, Version actual, string logString)
        {
            if (actual < expected)
            {
                Trace.Warning($"{logString} is not up-to-date. [Name: {Printer.DeviceName}]" +
                              $" [Current: {actual}]" +
                              $" [Target: {expected}]");
                return false;
            }

            Trace.Info($"{logString} appears to be up-to-date " +
                       $" [Name: {Printer.PrintQueue.Instance.QueueName}]" +
                       $" [Current: {actual}]" +
                       $" [Target: {expected}]");
            return true;
        }
    }
}
