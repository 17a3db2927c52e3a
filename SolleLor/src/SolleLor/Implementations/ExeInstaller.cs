/*
 * Runs an installer executable elevated from a download folder, and turns every failure into an
 * InstallerFailed progress report and a false result rather than an exception. The title, software
 * info and trace go to the SoftwareInstaller base, and only the argument string is kept here.
 * RunInstallerAsync overrides the base class's run step and reports Running before it does
 * anything else.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torlafen.Common.Logging;

namespace SolleLor.Implementations
{
    /// <summary>
    /// Runs the first EXE found in a folder with the given arguments, then leaves version checking
    /// to the base class.
    /// </summary>
    public class ExeInstaller : SoftwareInstaller
    {
        public ExeInstaller(string title, InstalledSoftwareInfo softwareInfo, string arguments, ITrace trace)
            : base(title, softwareInfo, trace)
        {
            Arguments = arguments;
        }

        public string Arguments { get; }

        protected override async Task<bool> RunInstallerAsync(string filePath, IProgress<InstallSoftwareProgress> progress, CancellationToken cancellationToken)
        {
            progress.Report(InstallSoftwareProgress.Running());

            try
            {
                // Only the top folder is searched, not subfolders. Directory.GetFiles returns
                // files in no fixed order, so with two EXEs either one may run.
                var exePath = Directory.GetFiles(filePath)
                    .FirstOrDefault(file => string.Equals(Path.GetExtension(file), ".exe", StringComparison.OrdinalIgnoreCase));
                if (exePath == null)
                {
                    progress.Report(InstallSoftwareProgress.InstallerFailed($"No installer found in {filePath}"));
                    return false;
                }

                // Shell execute with the runas verb asks Windows for elevation. If the user
                // declines, Process.Start throws a Win32Exception, which the catch below reports
                // as a failure.
                var process = Process.Start(new ProcessStartInfo(exePath, Arguments) { UseShellExecute = true, Verb = "runas" });
                if (process == null)
                {
                    progress.Report(InstallSoftwareProgress.InstallerFailed("Process failed to start"));
                    return false;
                }

                Trace.Info($"[RUN] Execute installation media: {exePath}");
                // The token is checked only before the wait starts. Once WaitForExit is running,
                // cancelling ends neither the wait nor the installer.
                await Task.Run(() => process.WaitForExit(), cancellationToken);
                // Any non-zero exit code counts as a failure here.
                if (process.ExitCode != 0)
                {
                    progress.Report(InstallSoftwareProgress.InstallerFailed($"Exit Code: {process.ExitCode}"));
                    return false;
                }
            }
            catch (Exception e)
            {
                // Every exception lands here, including a declined elevation and a cancellation
                // before the wait, and its message becomes the failure text.
                progress.Report(InstallSoftwareProgress.InstallerFailed(e.Message));
                return false;
            }

            return true;
        }
    }
}
