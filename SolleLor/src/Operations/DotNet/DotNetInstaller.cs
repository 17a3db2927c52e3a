/*
 * Runs a .NET Framework offline installer from a folder, then checks the registry to confirm that
 * the framework version is present. The executable name is built from the version string, and the
 * process is awaited on a thread pool thread. An exit code other than zero, or any exception while
 * starting and waiting, ends the call with a Failed report. Only after a clean exit does
 * DotNetVersions.IsVersionInstalled decide success, and ParseVersion supplies the Version carried
 * in the final Success or Failure report.
 */
using SolleLor;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Torlafen.Common.Logging;

namespace Operations.DotNet
{
    public static class DotNetInstaller
    {
        public static Task<bool> InstallAsync(string filePath, string versionString, IProgress<InstallSoftwareProgress> progress)
        {
            return InstallAsync(filePath, versionString, progress, CancellationToken.None);
        }

        public static async Task<bool> InstallAsync(string filePath, string versionString, IProgress<InstallSoftwareProgress> progress, CancellationToken cancellationToken)
        {
            progress.Report(InstallSoftwareProgress.Running());
            // The version string picks the file, e.g. "48" gives NetFx48.exe inside filePath.
            var executablePath = Path.Combine(filePath, $"NetFx{versionString}.exe");

            try
            {
                Trace.Info("Starting .exe install from: " + executablePath);
                progress.Report(InstallSoftwareProgress.Running());
                using var updateProcess = System.Diagnostics.Process.Start(executablePath, "");

                if (updateProcess == null)
                {
                    progress.Report(InstallSoftwareProgress.InstallerFailed("Process failed to start"));
                    return false;
                }

                // WaitForExit blocks, so it runs on the thread pool; ExitCode can only be read
                // once the process has ended.
                await Task.Run(() => updateProcess.WaitForExit());

                var exitCode = updateProcess.ExitCode;

                switch (exitCode)
                {
                    case 0:
                        break;
                    default:
                        progress.Report(InstallSoftwareProgress.InstallerFailed($"Unknown Exit Code: {updateProcess.ExitCode}"));
                        return false;
                }
            }
            catch (Exception ex)
            {
                Trace.Warning(ExceptionMessage.Handled(ex, "Exception encountered during .exe install process."));
                progress.Report(InstallSoftwareProgress.InstallerFailed(ex.Message));
                return false;
            }

            // The registry probe is synchronous, so it also runs on the thread pool.
            var isVersionInstalled = await Task.Run(() => DotNetVersions.IsVersionInstalled(versionString));
            var targetVersion = DotNetVersions.ParseVersion(versionString);
            if (!isVersionInstalled)
            {
                progress.Report(InstallSoftwareProgress.Failure(null, targetVersion));
                Trace.Info($".NET Installer failed verification. No version was found. [TargetVersion={versionString}]");
                return false;
            }

            progress.Report(InstallSoftwareProgress.Success(targetVersion, targetVersion));
            Trace.Info($".NET Install is verified. [TargetVersion={versionString}]");
            return true;
        }
        
        /// <summary>
        /// One tracer is shared by every call, since the class is static.
        /// </summary>
        public static ITrace Trace { get; } = TracerST.Instance;
    }
}
