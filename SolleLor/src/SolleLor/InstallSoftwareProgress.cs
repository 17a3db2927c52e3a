/*
 * Builds immutable progress records for software installs through four factories, each fixing the
 * event and which fields are filled.
 */
using System;

namespace SolleLor
{
    /// <summary>
    /// One step of a software install as reported to progress listeners.
    /// </summary>
    public class InstallSoftwareProgress
    {
        /// <summary>
        /// The constructor is private, so every instance comes from a factory; fields a factory
        /// does not set stay null.
        /// </summary>
        private InstallSoftwareProgress(InstallSoftwareEvent installEvent, Version installedVersion = null, Version targetVersion = null, string errorMessage = null)
        {
            InstallEvent = installEvent;
            InstalledVersion = installedVersion;
            TargetVersion = targetVersion;
            ErrorMessage = errorMessage;
        }

        public InstallSoftwareEvent InstallEvent { get; }
        public Version InstalledVersion { get; }
        public Version TargetVersion { get; }
        public string ErrorMessage { get; }

        public static InstallSoftwareProgress Running() => new InstallSoftwareProgress(InstallSoftwareEvent.Start);

        public static InstallSoftwareProgress InstallerFailed(string errorMessage) =>
            new InstallSoftwareProgress(InstallSoftwareEvent.Failed, errorMessage: errorMessage);

        /// <summary>
        /// The message always names both versions, e.g. Failure(null, 4.8) reads "Installed version
        /// none does not match 4.8."
        /// </summary>
        public static InstallSoftwareProgress Failure(Version installedVersion, Version targetVersion) =>
            new InstallSoftwareProgress(InstallSoftwareEvent.Failed, installedVersion, targetVersion,
                $"Installed version {installedVersion?.ToString() ?? "none"} does not match {targetVersion}.");

        /// <summary>
        /// Success leaves ErrorMessage null.
        /// </summary>
        public static InstallSoftwareProgress Success(Version installedVersion, Version targetVersion) =>
            new InstallSoftwareProgress(InstallSoftwareEvent.Succeeded, installedVersion, targetVersion);
    }
}
