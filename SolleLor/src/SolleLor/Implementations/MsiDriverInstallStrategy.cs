/*
 * Installs a driver shipped as an MSI by passing the first MSI in the package to msiexec. msiexec
 * runs quietly, elevated and without restarting. The exit code then decides between success and a
 * Failed progress report. Only failures are reported, and success is just a true result.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torlafen.Common;
using Torlafen.Common.Logging;

namespace SolleLor.Implementations
{
    /// <summary>
    /// Installs a driver that comes as an MSI: runs msiexec quietly and elevated on the first MSI in the
    /// package folder.
    /// </summary>
    public class MsiDriverInstallStrategy : IDriverInstallStrategy
    {
        public MsiDriverInstallStrategy(ITrace trace)
        {
            Trace = trace;
        }

        private ITrace Trace { get; }

        public async Task<bool> InstallAsync(string fileLocation, IProgress<InstallDriverProgress> progress, CancellationToken token)
        {
            // Subfolders are searched too, and whichever file Directory.GetFiles lists first is
            // used.
            var msiPath = Directory.GetFiles(fileLocation, "*.msi", SearchOption.AllDirectories).FirstOrDefault();
            if (msiPath == null)
            {
                progress.Report(new InstallDriverProgress(InstallDriverEvent.Failed, errorMessage: $"No MSI found in {fileLocation}"));
                return false;
            }

            // /quiet suppresses the user interface, and /norestart stops msiexec from rebooting,
            // which is why 3010 counts as success below. A declined elevation prompt makes
            // Process.Start throw, and nothing in this method catches that.
            var process = Process.Start(new ProcessStartInfo
            {
                FileName = "msiexec.exe",
                Arguments = $"/i \"{msiPath}\" /quiet /norestart",
                UseShellExecute = true,
                Verb = "runas"
            });
            if (process == null)
            {
                progress.Report(new InstallDriverProgress(InstallDriverEvent.Failed, errorMessage: "Process failed to start"));
                return false;
            }

            Trace.Info($"[RUN] Execute driver installation media: {msiPath}");
            // The token is checked only before waiting. After that, cancelling neither ends the
            // wait nor stops msiexec.
            await Task.Run(() => process.WaitForExit(), token);
            // 3010: installed, a restart is needed to finish.
            if (process.ExitCode != 0 && process.ExitCode != 3010)
            {
                // The exit code is cast to uint and turned into the error message through MsiInfo.
                progress.Report(new InstallDriverProgress(InstallDriverEvent.Failed, errorMessage: MsiInfo.GetDescriptionFromErrCode((uint)process.ExitCode)));
                return false;
            }

            return true;
        }
    }
}
