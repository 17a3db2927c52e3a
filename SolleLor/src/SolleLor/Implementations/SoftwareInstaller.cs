using Torlafen.Common.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SolleLor.Implementations
{
    /// <summary>
    /// Software Install attempt.
    /// </summary>
    public class SoftwareInstallAttempt
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="success"><see cref="Success"/></param>
        /// <param name="needsRestart"><see cref="NeedsRestart"/></param>
        /// <param name="errorMessage"><see cref="ErrorMessage"/></param>
        public SoftwareInstallAttempt(bool success, bool needsRestart, string errorMessage)
        {
            Success = success;
            ErrorMessage = errorMessage;
            NeedsRestart = needsRestart;
        }

        /// <summary>
        /// True if the software was installed successfully, false otherwise.
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// True if a reboot is required, false otherwise.
        /// </summary>
        public bool NeedsRestart { get; }

        /// <summary>
        /// The reason an installation attempt failed.
        /// </summary>
        public string ErrorMessage { get; }
    }

    /// <summary>
    /// Base for installers that run an external program and then confirm the result by reading the
    /// installed version.
    /// </summary>
    public abstract class SoftwareInstaller : IInstaller<InstallSoftwareProgress>
    {
        /// <summary>
        /// Runs the install program to install software and report progress asynchronously.
        /// </summary>
        /// <param name="filePath">path to the installer.</param>
        /// <param name="progress">A place to report installation progress.</param>
        /// <param name="cancellationToken">A token to cancel the operation.</param>
        /// <returns>True if the software was installed. false otherwise.</returns>
        protected abstract Task<bool> RunInstallerAsync(string filePath, IProgress<InstallSoftwareProgress> progress, CancellationToken cancellationToken);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="title">The title of the software to be installed.</param>
        /// <param name="softwareInfo">The installed software metadata manager.</param>
        /// <param name="trace">A place to log messages about the installation.</param>
        protected SoftwareInstaller(string title, InstalledSoftwareInfo softwareInfo, ITrace trace)
        {
            Title = title;
            SoftwareInfo = softwareInfo;
            Trace = trace;
        }

        public InstalledSoftwareInfo SoftwareInfo { get; }
        public string Title { get; }

        internal ITrace Trace { get; }

        /// <summary>
        /// Installs software that requires user admin and verifies if the software
        /// was a success or not.
        /// </summary>
        /// <param name="filePath">path to the installer.</param>
        /// <param name="targetVersion">The version of the software expected after a successful installation.</param>
        /// <param name="progress">A place to report installation progress.</param>
        /// <returns>True if the software was installed. False otherwise.</returns>
        public Task<bool> InstallAsync(string filePath, Version targetVersion, IProgress<InstallSoftwareProgress> progress)
        {
            return InstallAsync(filePath, targetVersion, progress, CancellationToken.None);
        }

        /// <summary>
        /// Installs software that requires user admin and verifies if the software
        /// was a success or not.
        /// </summary>
        /// <param name="filePath">path to the installer.</param>
        /// <param name="targetVersion">The version of the software expected after a successful installation.</param>
        /// <param name="progress">A place to report installation progress.</param>
        /// <param name="cancellationToken">A token to cancel the operation.</param>
        /// <returns>True if the software was installed. False otherwise.</returns>
        public async Task<bool> InstallAsync(string filePath, Version targetVersion, IProgress<InstallSoftwareProgress> progress, CancellationToken cancellationToken)
        {
            // Verification is skipped when the installer fails, because the installed version
            // would say nothing about this attempt.
            if (!await RunInstallerAsync(filePath, progress, cancellationToken))
            {
                Trace.Warning("Installed failed. Not verifying");
                return false;
            }

            // Reading the version is moved to the thread pool because it may touch the registry or
            // installer metadata.
            var installedVersion = await Task.Run(() => SoftwareInfo.GetInstalledVersion());

            // A null version means nothing was found, so the failure is reported with a null
            // installed version.
            if (installedVersion is null)
            {
                progress.Report(InstallSoftwareProgress.Failure(installedVersion, targetVersion));
                Trace.Info($"{Title} failed verification. No version was found. [TargetVersion={targetVersion}]");
                return false;
            }

            if (installedVersion.Major == targetVersion.Major && installedVersion.Minor == targetVersion.Minor &&
                installedVersion.Build == targetVersion.Build)
            {
                progress.Report(InstallSoftwareProgress.Success(installedVersion, targetVersion));
                Trace.Info($"{Title} is verified. [TargetVersion={targetVersion}] [InstalledVersion={installedVersion}]");
                return true;
            }

            progress.Report(InstallSoftwareProgress.Failure(installedVersion, targetVersion));
            Trace.Info($"{Title} failed verification. [TargetVersion={targetVersion}] [InstalledVersion={installedVersion}]");
            return false;
        }
    }
}
