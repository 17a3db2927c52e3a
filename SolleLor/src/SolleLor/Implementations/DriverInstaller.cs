/*
 * Drives a driver package install through a pluggable strategy, then verifies it by reading the
 * installed driver version. DriverInstaller reports Start and hands the package to the
 * IDriverInstallStrategy. It turns cancellation or an exception into a Cancelled or Failed report.
 * After a successful install it compares the version from InstalledDriverInfo with the target
 * padded to four parts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torlafen.Common;
using Torlafen.Common.Logging;
using SolleLor.Extensions;
using SolleLor.Devices;

namespace SolleLor.Implementations
{
    public enum FileVersionParsingMethod
    {
        GivenVersion = 0,
        ExplicitlyDefined
    }

    public enum DriverInstallationMethod
    {
        Preload = 0,
        Update
    }

    public interface IDriverInstallStrategy
    {
        /// <summary>
        /// Exceptions from this call, including OperationCanceledException, are caught and reported
        /// by DriverInstaller, so a strategy need not catch them itself.
        /// </summary>
        Task<bool> InstallAsync(string fileLocation, IProgress<InstallDriverProgress> progress, CancellationToken token);
    }

    /// <summary>
    /// Installs a driver package through its strategy, then reads the version the driver store holds and
    /// reports whether the target version is in place.
    /// </summary>
    public class DriverInstaller : IInstaller<InstallDriverProgress>
    {
        public DriverInstaller(InstalledDriverInfo installedDriverInfo, IDriverInstallStrategy strategy, ITrace trace)
        {
            InstalledDriverInfo = installedDriverInfo;
            Strategy = strategy;
            Trace = trace;
        }

        public InstalledDriverInfo InstalledDriverInfo { get; }
        public IDriverInstallStrategy Strategy { get; }
        private ITrace Trace { get; }

        public Task<bool> InstallAsync(string filePath, Version targetVersion, IProgress<InstallDriverProgress> progress)
        {
            return InstallAsync(filePath, targetVersion, progress, CancellationToken.None);
        }

        /// <summary>
        /// True when the store then holds the target version (Succeeded) or a newer one
        /// (InstalledNewerVersion). An older version means Windows kept it over the target
        /// (RejectedNewerVersion). A strategy that fails has reported why.
        /// </summary>
        public async Task<bool> InstallAsync(string filePath, Version targetVersion, IProgress<InstallDriverProgress> progress, CancellationToken cancellationToken)
        {
            // Start is reported before anything else, so listeners see it even when the token is
            // already cancelled.
            progress.Report(new InstallDriverProgress(InstallDriverEvent.Start));
            try
            {
                // Checking here means an already cancelled token never reaches the strategy and is
                // reported as Cancelled.
                cancellationToken.ThrowIfCancellationRequested();
                if (!await Strategy.InstallAsync(filePath, progress, cancellationToken))
                {
                    Trace.Warning($"Driver install failed. Not verifying. [Package: {filePath}]");
                    return false;
                }
            }
            catch (OperationCanceledException)
            {
                // This handler comes before the general one, so cancellation is reported as
                // Cancelled rather than Failed.
                Trace.Warning($"Driver install cancelled. [Package: {filePath}]");
                progress.Report(new InstallDriverProgress(InstallDriverEvent.Cancelled));
                return false;
            }
            catch (Exception e)
            {
                Trace.Warning(ExceptionMessage.Handled(e, $"Driver install failed. [Package: {filePath}]"));
                progress.Report(new InstallDriverProgress(InstallDriverEvent.Failed, errorMessage: e.Message));
                return false;
            }

            // The lookup runs on the thread pool; null means no driver for InfName was found,
            // which fails the call even though the strategy succeeded.
            var installedVersion = await Task.Run(() => InstalledDriverInfo.GetInstalledVersion());
            Trace.Info($"Verifying driver. [TargetVersion={targetVersion}] [InstalledVersion={installedVersion}]");
            if (installedVersion == null)
            {
                progress.Report(new InstallDriverProgress(InstallDriverEvent.Failed, errorMessage: $"No driver {InstalledDriverInfo.InfName} was found after the install."));
                return false;
            }

            // Driver versions have four parts; a shorter target means zeros for the parts it leaves out.
            var target = new Version(targetVersion.Major, targetVersion.Minor, Math.Max(targetVersion.Build, 0), Math.Max(targetVersion.Revision, 0));
            if (installedVersion == target)
            {
                progress.Report(new InstallDriverProgress(InstallDriverEvent.Succeeded, installedVersion));
                return true;
            }

            if (installedVersion > target)
            {
                progress.Report(new InstallDriverProgress(InstallDriverEvent.InstalledNewerVersion, installedVersion));
                return true;
            }

            progress.Report(new InstallDriverProgress(InstallDriverEvent.RejectedNewerVersion, installedVersion));
            return false;
        }
    }
}
