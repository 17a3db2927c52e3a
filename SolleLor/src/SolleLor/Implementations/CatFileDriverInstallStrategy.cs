using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Torlafen.Common.Logging;
using Torlafen.Print;
using SolleLor.Extensions;

namespace SolleLor.Implementations
{
    /// <summary>
    /// Installs a signed driver package (INF with its catalog file): adds it to the Windows driver store with
    /// pnputil, then, when asked, replaces the driver of the present devices with the given hardware ID.
    /// </summary>
    public class CatFileDriverInstallStrategy : IDriverInstallStrategy
    {
        private const uint InstallFlagForce = 0x00000001;
        private const int ErrorNoSuchDevinst = unchecked((int)0xE000020B);

        public CatFileDriverInstallStrategy(IRegistration<ITorlafenPrinter> registration, ITrace trace, string hardwareIdToReplace = null)
        {
            Registration = registration;
            Trace = trace;
            HardwareIdToReplace = hardwareIdToReplace;
        }

        public IRegistration<ITorlafenPrinter> Registration { get; }
        public string HardwareIdToReplace { get; }
        private ITrace Trace { get; }

        public async Task<bool> InstallAsync(string fileLocation, IProgress<InstallDriverProgress> progress, CancellationToken token)
        {
            // The registration names the model's INF; a package without it is searched for any INF.
            var infs = Directory.GetFiles(fileLocation, "*.inf", SearchOption.AllDirectories);
            var infPath = infs.FirstOrDefault(f => string.Equals(Path.GetFileName(f), Registration?.DriverInfo?.InfName, StringComparison.OrdinalIgnoreCase))
                          ?? infs.FirstOrDefault();
            if (infPath == null)
            {
                progress.Report(new InstallDriverProgress(InstallDriverEvent.Failed, errorMessage: $"No driver INF found in {fileLocation}"));
                return false;
            }

            var method = string.IsNullOrEmpty(HardwareIdToReplace) ? DriverInstallationMethod.Preload : DriverInstallationMethod.Update;
            Trace.Info($"[RUN] Add driver package to the driver store. [Inf: {infPath}] [Method: {method}]");
            var (exitCode, output) = await RunPnpUtilAsync($"/add-driver \"{infPath}\" /install", token);
            // 259: added, but no present device took it; 3010: added, a restart is needed to finish.
            if (exitCode != 0 && exitCode != 259 && exitCode != 3010)
            {
                progress.Report(new InstallDriverProgress(InstallDriverEvent.Failed, errorMessage: $"pnputil exit code {exitCode}: {output.Trim()}"));
                return false;
            }

            if (method == DriverInstallationMethod.Preload)
            {
                return true;
            }

            token.ThrowIfCancellationRequested();
            var results = await Task.Run(() => UpdateDevices(infPath));
            Trace.Info($"Replaced the driver of present devices. [HardwareID: {HardwareIdToReplace}] [Results: {results}]");
            return true;
        }

        /// <summary>
        /// Gives every present device with the hardware ID the driver from this INF. No present device is
        /// not a failure: the store already holds the driver for when one is connected.
        /// </summary>
        private UpdateDriverResults UpdateDevices(string infPath)
        {
            if (UpdateDriverForPlugAndPlayDevices(IntPtr.Zero, HardwareIdToReplace, infPath, InstallFlagForce, out var rebootRequired))
            {
                return UpdateDriverResults.Success | (rebootRequired ? UpdateDriverResults.RebootRequired : 0);
            }

            var error = Marshal.GetLastWin32Error();
            if (error == ErrorNoSuchDevinst)
            {
                return UpdateDriverResults.Success | UpdateDriverResults.NoDevicesFound;
            }

            throw new Win32Exception(error);
        }

        private static async Task<(int exitCode, string output)> RunPnpUtilAsync(string arguments, CancellationToken token)
        {
            // A 32-bit process on 64-bit Windows finds the 64-bit pnputil under Sysnative.
            var sysnative = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative", "pnputil.exe");
            var fileName = File.Exists(sysnative) ? sysnative : "pnputil.exe";
            using (var process = Process.Start(new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true
            }))
            {
                var output = await process.StandardOutput.ReadToEndAsync();
                await Task.Run(() => process.WaitForExit(), token);
                return (process.ExitCode, output);
            }
        }

        [DllImport("newdev.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool UpdateDriverForPlugAndPlayDevices(IntPtr hwndParent, string hardwareId, string fullInfPath, uint installFlags, out bool rebootRequired);
    }
}
