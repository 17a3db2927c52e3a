using System;
using System.Collections.Generic;
using System.Linq;

namespace SolleLor
{
    /// <summary>
    /// A software title as the manifest offers it; the installed program is found by its display name.
    /// </summary>
    public class SoftwareInformation : IInstallationInfo
    {
        public SoftwareInformation(SoftwareTitle title, Version version, InstalledSoftwareInfo currentInstallation, IEnumerable<PrinterModel> requiredFor)
        {
            Title = title;
            Version = version;
            CurrentInstallation = currentInstallation;
            RequiredFor = requiredFor.ToList();
            ShouldInstall = !(GetInstalledVersion() >= Version);
        }

        public SoftwareTitle Title { get; }
        public Version Version { get; }
        public InstalledSoftwareInfo CurrentInstallation { get; }
        public IReadOnlyList<PrinterModel> RequiredFor { get; }
        public bool ShouldInstall { get; set; }

        public Version GetInstalledVersion() => CurrentInstallation.GetInstalledVersion();

        /// <summary>
        /// A title is required only for the models the manifest names for it.
        /// </summary>
        public bool IsComponentRequired(PrinterModel model) => RequiredFor.Contains(model);
    }
}
