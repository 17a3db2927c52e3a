/*
 * Installs software from the first msi file in a folder by running msiexec silently, elevated on
 * Vista or later, and maps its exit code to success or a Failed report. It supplies only
 * RunInstallerAsync; SoftwareInstaller.InstallAsync calls it and then checks the installed
 * version.
 */
using Torlafen.Common;
using Torlafen.Common.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SolleLor.Implementations
{
    public class MsiInstaller : SoftwareInstaller
    {
        public MsiInstaller(InstalledSoftwareInfo softwareInfo, string title, ITrace trace)
            : base(title, softwareInfo, trace)
        {
        }

        protected override async Task<bool> RunInstallerAsync(string msiLocation, IProgress<InstallSoftwareProgress> progress, CancellationToken cancellationToken)
        {
            progress.Report(InstallSoftwareProgress.Running());

            // The result is null when no file's extension contains "msi", and msiexec is then
            // started with an empty quoted path.
            var msiPath = GetMsiPath(msiLocation);
            // /i installs the package, /quiet hides all UI and /norestart keeps msiexec from
            // rebooting; UseShellExecute must be true for the runas verb to take effect.
            var psi = new ProcessStartInfo
            {
                FileName = "msiexec.exe",
                Arguments = $"/i \"{msiPath}\" /quiet /norestart",
                CreateNoWindow = true,
                UseShellExecute = true
            };
            // Major version 6 and above covers Vista onward, where runas raises the elevation
            // prompt.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // set to run as admin if OS vista or above.
                psi.Verb = "runas";
            }

            try
            {
                using Process updateProcess = Process.Start(psi);

                if (updateProcess == null)
                {
                    progress.Report(InstallSoftwareProgress.InstallerFailed("Process failed to start"));
                    return false;
                }

                Trace.Info($"[RUN] Execute installation media: {msiPath}");
                // The token only keeps the wait from starting; once waiting, the call returns only
                // when msiexec exits.
                await Task.Run(() => updateProcess.WaitForExit(), cancellationToken);

                switch (updateProcess.ExitCode)
                {
                    case 0:
                        Trace.Info($"[SUCCESS] Software update completed successfully. Exit Code: {updateProcess.ExitCode}");
                        break;
                    // 3010 is treated as success; the reboot it signals is only logged, not passed
                    // to progress.
                    case 3010:
                        Trace.Info($"[SUCCESS] Reboot Required. Exit Code: {updateProcess.ExitCode}");
                        break;
                    default:
                        Trace.Info($"[FAIL] Software update failed. Exit Code: {updateProcess.ExitCode}");
                        progress.Report(InstallSoftwareProgress.InstallerFailed(MsiInfo.GetDescriptionFromErrCode((uint)updateProcess.ExitCode)));
                        return false;
                }
            }
            catch (Exception e)
            {
                // An exception carrying exactly this message is reported as Canceled; any other is
                // reported with its own message.
                switch (e.Message)
                {
                    case "The operation was canceled by the user":
                        progress.Report(InstallSoftwareProgress.InstallerFailed("Canceled"));
                        break;
                    default:
                        progress.Report(InstallSoftwareProgress.InstallerFailed(e.Message));
                        break;
                }

                return false;
            }

            return true;
        }

        protected virtual string GetMsiPath(string msiLocation)
        {
            // Lowercasing lets ".MSI" match too, and the first match in directory listing order
            // wins.
            return Directory
                    .GetFiles(msiLocation)
                    .FirstOrDefault(file => Path.GetExtension(file)
                        .ToLower()
                        .Contains("msi"));
        }
    }
}
